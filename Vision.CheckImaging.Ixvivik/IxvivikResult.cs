/*
 * Plain data classes for the recognition outcome of one check, as a tree rooted at IxvivikResult:
 * identity and status, MICR, amount, date, payor address and names, and image analysis flags. No
 * member validates or computes anything. Every value is whatever the mapper assigns, and any
 * nested object may be left unset. The payor address parts and payor names all reuse
 * PayorPartInfo's value, confidence and acceptance shape through empty subclasses, so code can
 * treat them alike while the type still says which part it holds.
 */
using System;

namespace Vision.CheckImaging.Ixvivik
{
    /// <summary>
    /// What recognition found on one check, as OrboDataMapper maps it from a RecognitionResult.
    /// </summary>
    public class IxvivikResult
    {
        public string DocId { get; set; }
        public string DocType { get; set; }
        /// <summary>
        /// IxvivikExample appends ErrorCode and ErrorMessage to its output only when Status is
        /// OrboScanResultStatus.Error.
        /// </summary>
        public OrboScanResultStatus Status { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Micr, Amount and Date are reference properties that stay null unless assigned, and
        /// IxvivikExample tests each for null before reading it.
        /// </summary>
        public MicrInfo Micr { get; set; }
        public AmountInfo Amount { get; set; }
        public DateInfo Date { get; set; }
        public PayorInfo Payor { get; set; }
        public ImageAnalysisInfo ImageAnalysis { get; set; }
    }

    public class MicrInfo
    {
        public string RawValue { get; set; }
        public int Confidence { get; set; }
        public bool Accecpted { get; set; }
    }

    public class AmountInfo
    {
        public string Value { get; set; }
        /// <summary>
        /// Value keeps the recognised text and Amount the number; being a decimal, Amount reads 0
        /// when never assigned.
        /// </summary>
        public decimal Amount { get; set; }
        public int Confidence { get; set; }
        public bool Accepted { get; set; }
    }

    public class DateInfo
    {
        public string Value { get; set; }
        /// <summary>
        /// DateTime is a struct, so an unassigned Date holds default(DateTime) rather than null;
        /// Value is the field IxvivikExample prints.
        /// </summary>
        public DateTime Date { get; set; }
        public int Confidence { get; set; }
        public bool Accepted { get; set; }
    }

    public class PayorInfo
    {
        public PayorAddressInfo Address { get; set; }
        /// <summary>
        /// An array, so more than one payor name can be reported for a check.
        /// </summary>
        public PayorNameInfo[] Names { get; set; }
    }

    public class PayorAddressInfo
    {
        public POBoxInfo PoBox { get; set; }
        public StreetInfo Street { get; set; }
        public CityInfo City { get; set; }
        public StateInfo State { get; set; }
        public ZipInfo Zip { get; set; }
    }

    /// <summary>
    /// One recognised value with the engine's confidence and whether the engine accepted it.
    /// </summary>
    public class PayorPartInfo
    {
        public string Value { get; set; }
        public int Confidence { get; set; }
        public bool Accepted { get; set; }
    }

    /// <summary>
    /// Empty subclasses: each adds no member and only names which payor part a PayorPartInfo holds.
    /// </summary>
    public class POBoxInfo : PayorPartInfo { }
    public class StreetInfo : PayorPartInfo { }
    public class CityInfo : PayorPartInfo { }
    public class StateInfo : PayorPartInfo { }
    public class ZipInfo : PayorPartInfo { }
    public class PayorNameInfo : PayorPartInfo { }

    public class ImageAnalysisInfo
    {
        public bool Enabled { get; set; }
        public QualityTestInfo Quality { get; set; }
        public UsabilityTestInfo Usability { get; set; }
    }

    /// <summary>
    /// Each flag is true when its quality test did not pass.
    /// </summary>
    public class QualityTestInfo
    {
        public bool Enabled { get; set; }
        public bool FrontTooDark { get; set; }
        public bool FrontTooLight { get; set; }
        public bool PiggyBack { get; set; }
        public bool MinSize { get; set; }
        public bool MaxSize { get; set; }
        public bool FrontExcessiveSkew { get; set; }
        public bool FrontStreak { get; set; }
        public bool UpsideDown { get; set; }
        public bool DogsEar { get; set; }
        public bool TornEdges { get; set; }
        public bool FramingError { get; set; }
        public bool FrontExcessiveSpot { get; set; }
        public bool FrontBelowMinimumSize { get; set; }
        public bool FrontAboveMaximumSize { get; set; }
    }

    /// <summary>
    /// Each flag is true when its usability test did not pass.
    /// </summary>
    public class UsabilityTestInfo
    {
        public bool Enabled { get; set; }
        public bool IntegrityTest { get; set; }
        public bool MICRLine { get; set; }
        public bool Payee { get; set; }
        public bool PayorNameAndAddress { get; set; }
        public bool Signature { get; set; }
        public bool Date { get; set; }
        public bool Endorsement { get; set; }
        public bool CourtesyAmount { get; set; }
        public bool LegalAmount { get; set; }
    }
}
