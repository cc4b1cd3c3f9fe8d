/*
 * Holds two groups of tests. IxvivikScanTests sends a CheckScanResult through OrboScan on a
 * VelsaZa bridge configured with VelsaZaConfig.Write, collecting Feedback messages and the
 * ExecutionComplete result. The VelsaZa collection keeps it from running alongside other tests
 * that share that configuration. IxvivikMapTests builds RecognitionResult XML by hand,
 * deserialises it with XmlSerializer, and checks how OrboDataMapper.Map turns fields, statuses and
 * image-analysis tests into an IxvivikResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using OrboMain;
using Vision.CheckImaging.Interface;
using Vision.CheckImaging.Ixvivik;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A scanned check recognised through OrboScan and VelsaZa against the engine stand-in.
    /// </summary>
    [Collection("VelsaZa")]
    public class IxvivikScanTests
    {
        /// <summary>
        /// Configures, starts, runs one check and shuts down, with the shutdown in finally so that
        /// a failing run still closes the bridge. The result is read right after Execute returns,
        /// so only a completion raised during that call is seen; without one the method returns
        /// null.
        /// </summary>
        private static IxvivikResult Execute(CheckScanResult check, List<string> feedback, params string[] config)
        {
            // Each bridge keeps its log open, so each gets a log of its own.
            VelsaZaConfig.Write(config.Concat(new[] { "LogFile:" + Path.Combine(VelsaZaConfig.Folder, Guid.NewGuid().ToString("N") + ".log") }).ToArray());
            var bridge = new VelsaZa();
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                IxvivikResult result = null;
                var scan = new OrboScan(bridge);
                scan.Feedback += (sender, e) => feedback.Add(e.Message);
                scan.ExecutionComplete += (sender, e) => result = e.Result;
                scan.Execute(check);
                return result;
            }
            finally
            {
                bridge.OrboShutdown();
            }
        }

        private static CheckScanResult ScannedCheck()
        {
            // The front image is given as a file path and the back as in-memory bytes, so both
            // ways of supplying images are exercised.
            string front = Path.Combine(Directory.CreateDirectory(VelsaZaConfig.Folder).FullName, Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(front, VelsaZaTests.Check());
            var check = new CheckScanResult { MICRLine = ":111000025: 123456789< 1001" };
            check.ImageInfos.Add(new ImageInfo { Side = ImageSide.CheckFront, ImagePath = front });
            var back = new ImageInfo { Side = ImageSide.CheckBack };
            back.SetImageData(VelsaZaTests.Check(micrInk: false));
            check.ImageInfos.Add(back);
            return check;
        }

        [Fact]
        public void ScannedCheckComesBackAsAnIxvivikResult()
        {
            var feedback = new List<string>();
            CheckScanResult check = ScannedCheck();
            IxvivikResult result = Execute(check, feedback);

            // The document id is the check's key as text.
            Assert.Equal(check.Key.ToString(), result.DocId);
            Assert.Equal(OrboScanResultStatus.Success, result.Status);
            Assert.Equal("Personal", result.DocType);
            // The raw MICR value is the engine's own text, not the MICRLine that was sent.
            Assert.Equal("111000025.001001.0000000000.0000000123456789", result.Micr.RawValue);
            Assert.True(result.Micr.Accecpted);
            Assert.NotNull(result.Amount);
            Assert.True(result.ImageAnalysis.Enabled);
            Assert.False(result.ImageAnalysis.Usability.MICRLine);
            // A successful run gives exactly two feedback messages.
            Assert.Equal(2, feedback.Count);
        }

        [Fact]
        public void UnreachableEngineGivesAnErrorResult()
        {
            var feedback = new List<string>();
            // An extra configuration line points at an unreachable server. The failure comes back
            // as an Error result carrying the code and message, not as an exception.
            IxvivikResult result = Execute(ScannedCheck(), feedback, "Servername:remote-engine");

            Assert.Equal(OrboScanResultStatus.Error, result.Status);
            Assert.Equal("10099", result.ErrorCode);
            Assert.Contains("Failed to Connect", result.ErrorMessage);
        }

        [Fact]
        public void FeedbackReportsAFailedRecognition()
        {
            var feedback = new List<string>();
            var check = new CheckScanResult { MICRLine = ":111000025: 123456789< 1001" };
            // The front image path does not exist, so no result is completed and the second
            // feedback message reports the failure.
            check.ImageInfos.Add(new ImageInfo { Side = ImageSide.CheckFront, ImagePath = Path.Combine(VelsaZaConfig.Folder, "missing.png") });
            Assert.Null(Execute(check, feedback));
            Assert.Contains("failed", feedback[1]);
        }
    }

    public class IxvivikMapTests
    {
        /// <summary>
        /// {0} sets ImageAnalysis Enabled. The results Passed, passed and Failed, and the absent
        /// UpsideDown test, cover how each outcome maps to a flag.
        /// </summary>
        private const string Analysis = "<ImageAnalysis Enabled=\"{0}\"><QualityTests Enabled=\"true\"><Test Name=\"FrontTooDark\">Passed</Test><Test Name=\"FrontTooLight\">passed</Test><Test Name=\"PiggyBack\">Failed</Test></QualityTests>"
            + "<UsabilityTests Enabled=\"True\"><Test Name=\"MICRLine\">Passed</Test><Test Name=\"Signature\">NotTested</Test></UsabilityTests></ImageAnalysis>";

        private static IxvivikResult Map(string status, string fields, string analysis)
        {
            // ErrorCode and ErrorMessage are always present, so the success test shows they are
            // copied only for an error status.
            string xml = "<RecognitionResult><Request><DocID>42</DocID></Request><Response Status=\"" + status + "\"><GeneralInformation><DocType>Personal</DocType>"
                + "<ErrorCode>10099</ErrorCode><ErrorMessage>Failed to Connect.</ErrorMessage></GeneralInformation><Fields>" + fields + "</Fields>" + analysis + "</Response></RecognitionResult>";
            using (var reader = new StringReader(xml))
            {
                return OrboDataMapper.Map((RecognitionResult)new XmlSerializer(typeof(RecognitionResult)).Deserialize(reader));
            }
        }

        private static string Field(string name, string value, int confidence, string accepted, string parsed = "")
        {
            // SecurityElement.Escape escapes the '<' in MICR values so that the XML stays well
            // formed.
            return "<Field><Name>" + name + "</Name><Value>" + System.Security.SecurityElement.Escape(value) + "</Value><Confidence>" + confidence + "</Confidence><Accepted>" + accepted + "</Accepted>" + parsed + "</Field>";
        }

        [Fact]
        public void FieldsAndTestsAreMapped()
        {
            // Name2 and Town have zero confidence, and Accepted is spelled in several letter cases
            // to show that case is ignored.
            string payor = "<Payor_Parsed><Param><Name>Name1</Name><Value>JOHN DOE</Value><Confidence>80</Confidence><Accepted>true</Accepted></Param>"
                + "<Param><Name>Name2</Name><Value>JANE</Value><Confidence>0</Confidence><Accepted>false</Accepted></Param>"
                + "<Param><Name>Town</Name><Value>SPRINGFIELD</Value><Confidence>0</Confidence><Accepted>False</Accepted></Param>"
                + "<Param><Name>Zip Code</Name><Value>12345</Value><Confidence>70</Confidence><Accepted>TRUE</Accepted></Param></Payor_Parsed>";
            IxvivikResult result = Map("Success",
                Field("ACR_Codeline1", ":111000025: 123456789< 1001", 90, "True") + Field("Amount", "125.50", 85, "False")
                + Field("DATE", "not a date", 40, "false") + Field("PayorNameAndAddress", "", 80, "True", payor),
                string.Format(Analysis, "True"));

            Assert.Equal("42", result.DocId);
            Assert.Equal("Personal", result.DocType);
            Assert.Equal(OrboScanResultStatus.Success, result.Status);
            Assert.Null(result.ErrorCode);
            Assert.Equal(":111000025: 123456789< 1001", result.Micr.RawValue);
            Assert.True(result.Micr.Accecpted);
            // The amount is parsed to a decimal, while an unparseable date keeps its text and
            // falls back to DateTime.MinValue.
            Assert.Equal(125.50m, result.Amount.Amount);
            Assert.False(result.Amount.Accepted);
            Assert.Equal("not a date", result.Date.Value);
            Assert.Equal(DateTime.MinValue, result.Date.Date);
            // Zero-confidence parts are blanked, zero-confidence names dropped.
            Assert.Equal(string.Empty, result.Payor.Address.City.Value);
            Assert.Equal("12345", result.Payor.Address.Zip.Value);
            Assert.True(result.Payor.Address.Zip.Accepted);
            // No street parameter was sent, so Street stays null rather than empty.
            Assert.Null(result.Payor.Address.Street);
            Assert.Equal(new[] { "JOHN DOE" }, Array.ConvertAll(result.Payor.Names, n => n.Value));
            // Only the exact text "Passed" passes; an absent test reads as passed.
            Assert.True(result.ImageAnalysis.Enabled);
            // Each flag is true when its test did not report exactly Passed, so lowercase passed,
            // Failed and NotTested all set flags.
            Assert.False(result.ImageAnalysis.Quality.FrontTooDark);
            Assert.True(result.ImageAnalysis.Quality.FrontTooLight);
            Assert.True(result.ImageAnalysis.Quality.PiggyBack);
            Assert.False(result.ImageAnalysis.Quality.UpsideDown);
            Assert.False(result.ImageAnalysis.Usability.MICRLine);
            Assert.True(result.ImageAnalysis.Usability.Signature);
        }

        [Fact]
        public void ErrorStatusCopiesCodesAndDisabledAnalysisFlagsNothing()
        {
            // Status ERROR in capitals still maps to Error. With no fields Micr is null, and
            // disabled analysis leaves PiggyBack false despite its Failed test.
            IxvivikResult result = Map("ERROR", "", string.Format(Analysis, "false"));
            Assert.Equal(OrboScanResultStatus.Error, result.Status);
            Assert.Equal("10099", result.ErrorCode);
            Assert.Equal("Failed to Connect.", result.ErrorMessage);
            Assert.Null(result.Micr);
            Assert.False(result.ImageAnalysis.Enabled);
            Assert.False(result.ImageAnalysis.Quality.PiggyBack);
        }

        [Fact]
        public void AcceptedAndEnabledMustBeBooleans()
        {
            // Values that are neither true nor false, such as yes or 1, make Map throw
            // FormatException instead of being read as false.
            Assert.Throws<FormatException>(() => Map("Success", Field("Amount", "1.00", 50, "yes"), string.Format(Analysis, "true")));
            Assert.Throws<FormatException>(() => Map("Success", "", string.Format(Analysis, "1")));
        }
    }
}
