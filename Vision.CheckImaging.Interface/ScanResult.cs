using System;
using System.Collections.Generic;

namespace Vision.CheckImaging.Interface
{
    /// <summary>
    /// Common result of one scan: its images plus the settings used to produce them.
    /// </summary>
    public class ScanResult
    {
        private Guid? _key = null;
        private List<ImageInfo> _imageInfos;

        /// <summary>
        /// A unique GUID key to refence the scan result.
        /// </summary>
        public Guid Key
        {
            get
            {
                // A key is generated on first read when none was assigned. It then stays stable
                // for later reads until it is set explicitly.
                if (!_key.HasValue)
                {
                    _key = Guid.NewGuid();
                }
                return _key.Value;
            }
            set 
            {
                _key = value;
            }
        }
        /// <summary>
        /// The details of each image that was scanned.
        /// </summary>
        public List<ImageInfo> ImageInfos
        {
            get
            {
                // Created on first access, so callers can Add without a null check.
                if (_imageInfos == null)
                {
                    return _imageInfos = new List<ImageInfo>();
                }
                else
                {
                    return _imageInfos;
                }
            }
        }
        /// <summary>
        /// The resolution we scanned the image(s) with.
        /// </summary>
        public ImageResolution ImageResolution { get; set; }
        /// <summary>
        /// The color the image was scanned with.
        /// </summary>
        public ImageColor ImageColor { get; set; }
        /// <summary>
        /// The contrast used during scanning.
        /// </summary>
        public ImageContrast ImageContrast { get; set; }
        /// <summary>
        /// The type of data format images are scanned as by default, available options: TIF, JPG, etc...
        /// </summary>
        public ImageType ImageType { get; set; }
        /// <summary>
        /// The default destination the images are scanned to after being scanned.
        /// </summary>
        public ScanDestination ImageLocation { get; set; }
    }
}
