/*
 * Recognises one scanned check through a VelsaZa instance that the caller has already started.
 * Execute gathers the front and back images, builds a Request XML from the MICR fields and scanner
 * details, and calls OrboSendSync. It then deserializes the reply into RecognitionResult, maps it
 * with OrboDataMapper and raises ExecutionComplete. Every step runs on the calling thread inside
 * one try block. Any exception, including one thrown by an ExecutionComplete handler, therefore
 * ends in a Feedback message, and ExecutionComplete is not raised. Callers detect failure by the
 * event not arriving.
 */
using OrboMain;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Vision.CheckImaging.Interface;

namespace Vision.CheckImaging.Ixvivik
{
    /// <summary>
    /// Sends a scanned check through VelsaZa for recognition and raises ExecutionComplete with the
    /// mapped IxvivikResult. Feedback reports progress and errors. The caller starts VelsaZa
    /// (OrboStartup) and hands it in.
    /// </summary>
    public class OrboScan
    {
        /// <summary>
        /// Built once and shared by all instances, since constructing an XmlSerializer for a type
        /// is costly.
        /// </summary>
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(RecognitionResult));
        private readonly VelsaZa _velsaZa;

        public event ExecutionCompleteEventHandler ExecutionComplete;
        public event OrboFeedbackEventHandler Feedback;

        public OrboScan(VelsaZa velsaZa)
        {
            _velsaZa = velsaZa;
        }

        /// <summary>
        /// Recognises the check synchronously: its front and back images, with a request built from
        /// its MICR line, go to VelsaZa under the check's key.
        /// </summary>
        public void Execute(CheckScanResult check)
        {
            try
            {
                OnFeedback("Sending check " + check.Key + " for recognition.");
                string xml = _velsaZa.OrboSendSync(check.Key.ToString(), ReadImage(check, ImageSide.CheckFront),
                                                   ReadImage(check, ImageSide.CheckBack), BuildRequest(check));
                RecognitionResult recognitionResult;
                using (StringReader reader = new StringReader(xml))
                {
                    // The cast succeeds only for a RecognitionResult root; malformed or mismatched
                    // XML throws from Deserialize and is reported by the catch below.
                    recognitionResult = (RecognitionResult)_serializer.Deserialize(reader);
                }
                IxvivikResult result = OrboDataMapper.Map(recognitionResult);
                OnFeedback("Check " + check.Key + " recognised with status " + result.Status + ".");
                ExecutionComplete?.Invoke(this, new ExecutionCompleteEventArgs { Result = result });
            }
            catch (Exception ex)
            {
                OnFeedback("Recognition of check " + check.Key + " failed: " + ex.Message);
            }
        }

        private static byte[] ReadImage(CheckScanResult check, ImageSide side)
        {
            // Takes the first image of the wanted side; when there is none, null goes to
            // OrboSendSync for that side.
            ImageInfo image = check.ImageInfos.FirstOrDefault(i => i.Side == side);
            if (image == null)
            {
                return null;
            }
            // In-memory bytes win. Only when ImageData is null is the file at ImagePath read, and
            // a read failure surfaces in Execute's catch.
            return image.ImageData ?? File.ReadAllBytes(image.ImagePath);
        }

        private static string BuildRequest(CheckScanResult check)
        {
            MICRInfo micr = check.MICRInfo;
            return new XElement("Request",
                new XElement("MicrBuffer",
                    new XElement("RT", micr.RoutingNumber),
                    new XElement("AN", micr.AccountNumber),
                    new XElement("TC", micr.CheckNumber),
                    new XElement("AUX", micr.AusOnUs),
                    new XElement("MagnMicr", check.MICRLine)),
                new XElement("Sourceinformation",
                    new XElement("ScannerName", check.OrboScannerName),
                    new XElement("ScannerType", check.OrboScannerType))).ToString();
        }

        private void OnFeedback(string message)
        {
            Feedback?.Invoke(this, new OrboFeedbackEventArgs { Message = message });
        }
    }
}
