using System;
using System.Linq;

namespace Vision.CheckImaging.Interface
{
    /// <summary>
    /// Scan result for a check. It adds the MICR line and the derived truncation eligibility.
    /// </summary>
    public class CheckScanResult : ScanResult
    {
        private MICRInfo _micrInfo = null;
        private bool? _isCheckTruncationEligible;

        /// <summary>
        /// The full MICR line read from the scanning device.
        /// </summary>
        public string MICRLine { get; set; }
        /// <summary>
        /// The MICR quality as a value between zero and one hundred, reported back from the scanning device.
        /// </summary>
        public int MICRQuality { get; set; }
        /// <summary>
        /// The MICR line, as read by the on-board OCR engine within the scanning device.
        /// </summary>
        public string MICRLineOCR { get; set; }
        /// <summary>
        /// The MICR line OCR confidence, as reported by the on-board OCR engine within the scanning device.
        /// </summary>
        public string MICRLineOCRConfidence { get; set; }
        /// <summary>
        /// The detected check dimensions in inches, X x Y
        /// </summary>
        public string CheckDimensions { get; set; }
        /// <summary>
        /// Built on the MICRLine, but broken down into indivual parts to make retrieving data easier.
        /// </summary>
        public MICRInfo MICRInfo
        {
            get
            {
                // Parsed once and cached. Later changes to MICRLine are not reflected. This throws
                // when MICRLine is null or blank.
                return _micrInfo ?? (_micrInfo = new MICRInfo(MICRLine));
            }
        }
        /// <summary>
        /// Determines if check is eligible to be truncated.
        /// </summary>
        public bool IsEligibleForACHTruncation 
        {
            get 
            {
                // Computed once and cached, so later changes to CheckDimensions or MICRLine do not
                // change the answer.
                if (!_isCheckTruncationEligible.HasValue)
                {
                    _isCheckTruncationEligible = IsCheckTruncationEligible();
                }
                return _isCheckTruncationEligible.Value;
            }
        }

        public string OrboScannerName 
        {
            get
            {
                if (this.ImageType == ImageType.Jpg)
                {
                    return "Jpg";
                }
                return string.Empty;
            }
        }
        public string OrboScannerType
        {
            get
            {
                if (this.ImageType == ImageType.Jpg)
                {
                    return "Jpg";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Eligible only when the check is at most 6.6 inches wide and its MICR line begins with
        /// the transit symbol ':'. Example: "6.0 x 2.75" with ":111000025: ..." gives true. "7.0 x
        /// 3.0" gives false.
        /// </summary>
        private bool IsCheckTruncationEligible()
        {
            string dim = CheckDimensions;
            // Unknown dimensions count as not eligible rather than failing.
            if(string.IsNullOrWhiteSpace(dim))
            {
                return false;
            }
            // Dimensions must be "X x Y" with a lowercase x. Any other separator makes sides[1]
            // out of range, and non-numeric parts make Decimal.Parse throw.
            string[] sides = dim.Replace(" ", string.Empty).Split('x');
            decimal xIn = Decimal.Parse(sides[0]);
            decimal yIn = Decimal.Parse(sides[1]);
            if (xIn > 6.6m)
            {
                return false;
            }

            // A leading ':' means nothing precedes the routing field on the left. A check with
            // no MICR line read is not eligible.
            if (string.IsNullOrWhiteSpace(MICRLine) || !MICRLine.Trim().StartsWith(":"))
            {
                return false;
            }

            return true;
        }
    }
}
