/*
 * XmlSerializer mapping for the recognition reply: each property binds to the child element of the
 * same name unless an attribute says otherwise. Status, Accepted, Enabled and the test values stay
 * strings, leaving their interpretation to the mapper. Confidence is an int, so its text must
 * parse as an integer or Deserialize throws. Absent elements leave reference properties null and
 * ints at 0.
 */
using System.Xml.Serialization;

namespace Vision.CheckImaging.Ixvivik
{
    /// <summary>
    /// The RecognitionResult XML that VelsaZa returns for a recognised document, with the parts
    /// that OrboDataMapper reads.
    /// </summary>
    [XmlRoot("RecognitionResult")]
    public class RecognitionResult
    {
        public RecognitionResultRequest Request { get; set; }
        public RecognitionResultResponse Response { get; set; }
    }

    public class RecognitionResultRequest
    {
        public string DocID { get; set; }
    }

    public class RecognitionResultResponse
    {
        /// <summary>
        /// Status is read from an attribute on the Response element, not from a child element.
        /// </summary>
        [XmlAttribute]
        public string Status { get; set; }
        public RecognitionResultResponseGeneralInformation GeneralInformation { get; set; }
        /// <summary>
        /// Read as a Fields wrapper element holding one Field element per recognised field.
        /// </summary>
        [XmlArrayItem("Field")]
        public RecognitionResultResponseField[] Fields { get; set; }
        public RecognitionResultResponseImageAnalysis ImageAnalysis { get; set; }
    }

    public class RecognitionResultResponseGeneralInformation
    {
        public string DocType { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class RecognitionResultResponseField
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public int Confidence { get; set; }
        public string Accepted { get; set; }
        /// <summary>
        /// A Payor_Parsed element inside a Field holds Param children, each with the same name,
        /// value, confidence and accepted shape as a field.
        /// </summary>
        [XmlArrayItem("Param")]
        public RecognitionResultResponseFieldParam[] Payor_Parsed { get; set; }
    }

    public class RecognitionResultResponseFieldParam
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public int Confidence { get; set; }
        public string Accepted { get; set; }
    }

    public class RecognitionResultResponseImageAnalysis
    {
        [XmlAttribute]
        public string Enabled { get; set; }
        public RecognitionResultResponseImageAnalysisQualityTests QualityTests { get; set; }
        public RecognitionResultResponseImageAnalysisUsabilityTests UsabilityTests { get; set; }
    }

    public class RecognitionResultResponseImageAnalysisQualityTests
    {
        [XmlAttribute]
        public string Enabled { get; set; }
        /// <summary>
        /// XmlElement on an array means the Test elements sit directly inside QualityTests with no
        /// wrapper. Each Test element carries its name in a Name attribute and its result as the
        /// element's text.
        /// </summary>
        [XmlElement("Test")]
        public RecognitionResultResponseImageAnalysisQualityTestsTest[] Test { get; set; }
    }

    public class RecognitionResultResponseImageAnalysisQualityTestsTest
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    public class RecognitionResultResponseImageAnalysisUsabilityTests
    {
        [XmlAttribute]
        public string Enabled { get; set; }
        [XmlElement("Test")]
        public RecognitionResultResponseImageAnalysisUsabilityTestsTest[] Test { get; set; }
    }

    public class RecognitionResultResponseImageAnalysisUsabilityTestsTest
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlText]
        public string Value { get; set; }
    }
}
