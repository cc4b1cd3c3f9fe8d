/*
 * Holds the settings a scanner controller reads: where images go, their format and quality,
 * endorsement settings and delimiter characters. It offers a ready-made default and a deep copy
 * made by an XML round trip.
 */
using Vision.CheckImaging.Interface;
using System;
using System.Configuration;
using System.IO;

namespace Vision.CheckImaging.ScannerController
{
    public class CheckConfiguration
    {
        public ScanDestination ImageScanDestination { get; set; }
        public string ImageDirectory { get; set; }
        public ImageType ImageType { get; set; }
        public ImageResolution ImageResolution { get; set; }
        public ImageColor ImageColor { get; set; }
        public ImageContrast ImageContrast { get; set; }
        public DigitalCheck.EndorsementSettings Endorsement { get; set; }
        public string AmountDelimiter { get; set; }
        public string DashDelimiter { get; set; }
        public string OnUsDelimiter { get; set; }
        public string TransitDelimiter { get; set; }

        public static CheckConfiguration GetDefaultConfiguration()
        {
            // ImageDirectory is the temp path, with a backslash added if it lacks one, followed by
            // the CheckImageSavePath app setting. If that key is missing, it reads as null and the
            // directory is the temp folder itself.
            return new CheckConfiguration()
            {
                ImageScanDestination = ScanDestination.Disk,
                ImageDirectory = $@"{Path.GetTempPath()}{(Path.GetTempPath().EndsWith(@"\") ? string.Empty : @"\")}{ConfigurationManager.AppSettings["CheckImageSavePath"]}",
                ImageType = ImageType.Tif,
                ImageResolution = ImageResolution.dpi200,
                ImageColor = ImageColor.BlackAndWhite,
                ImageContrast = ImageContrast.Dark,
                TransitDelimiter = ":",
                AmountDelimiter = ";",
                OnUsDelimiter = "<",
                DashDelimiter = "="
            };
        }

        public CheckConfiguration DeepCopy()
        {
            CheckConfiguration settings;
            using (MemoryStream memory = new MemoryStream())
            {
                System.Xml.Serialization.XmlSerializer serializer =
                    new System.Xml.Serialization.XmlSerializer(typeof(CheckConfiguration));
                serializer.Serialize(memory, this);
                // The stream is rewound so Deserialize starts reading at the beginning. Only
                // public read/write properties are copied, and Endorsement's type must be
                // XML-serializable.
                memory.Position = 0;
                settings = (CheckConfiguration)serializer.Deserialize(memory);
            }

            return settings;
        }
    }
}
