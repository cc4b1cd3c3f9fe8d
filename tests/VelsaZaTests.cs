/*
 * Drives VelsaZa's recognition calls and reads the result XML through the DocID, Field, Test and
 * ErrorCode helpers. The calls covered are start-up and shutdown, sync and async sends, receives
 * in order or by DocID, front-only sends, IQA profiles, portal references and logging. Each test
 * calls Start, which writes config.txt with a log of the test's own and then creates the bridge;
 * every test shuts the bridge down in a finally. Check draws PNG images whose ink decides parts of
 * the result. The engine thread is read by reflection so tests can Join it and see that it ended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using OrboMain;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The recognition jobs of VelsaZa against the engine stand-in (stubs/OrboInfra), with the
    /// config.txt of VelsaZaConfig and a log of each test's own.
    /// </summary>
    [Collection("VelsaZa")]
    public class VelsaZaTests
    {
        /// <summary>
        /// MICR fields as a request gives them: routing number, transit code and account.
        /// </summary>
        const string Micr = "<MicrBuffer><RT>011000015</RT><TC>1001</TC><AN>123456789</AN></MicrBuffer>";
        /// <summary>
        /// The codeline expected back for Micr, with its fields joined by dots. Routing 011000015
        /// stays as is and transit code 1001 is padded to 001001. An empty field becomes ten zeros,
        /// and account 123456789 is padded to 16 digits.
        /// </summary>
        const string MicrAsSent = "011000015.001001.0000000000.0000000123456789";

        /// <summary>
        /// Path of the current test's log, set by Start and read back by the tests that inspect
        /// what the bridge wrote.
        /// </summary>
        string log;

        VelsaZa Start(params string[] lines)
        {
            // A new file name on each call keeps each test's lines apart from every other test's.
            log = Path.Combine(VelsaZaConfig.Folder, "velsaza-" + Guid.NewGuid().ToString("N") + ".log");
            VelsaZaConfig.Write(lines.Concat(new[] { "LogFile:" + log }).ToArray());
            // The bridge is only constructed here. OrboStartup is left to the test, since the
            // UpdatePortalRef and PrintThis tests never call it.
            return new VelsaZa();
        }

        /// <summary>A check's front at 96 dpi, 6 x 2.75 inches: paper of the given grey, ink in
        /// the amount box and, unless left out, along the MICR line.</summary>
        internal static byte[] Check(int paper = 255, bool micrInk = true)
        {
            using (Bitmap bitmap = new Bitmap(576, 264))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // Grey level of the paper, where 255 is white. At 90 the too_dark detector set to
                // 40 in the profile tests fails.
                graphics.Clear(Color.FromArgb(paper, paper, paper));
                // Amount box: 25 bars, each 3 px wide and 30 px tall at y 90, placed every 6 px
                // from x 410 to 554.
                for (int x = 410; x < 560; x += 6)
                    graphics.FillRectangle(Brushes.Black, x, 90, 3, 30);
                // MICR band: 85 bars, each 20 px tall at y 225, from x 30 to 534. With micrInk
                // false the band stays blank.
                for (int x = 30; micrInk && x < 540; x += 6)
                    graphics.FillRectangle(Brushes.Black, x, 225, 3, 20);
                MemoryStream stream = new MemoryStream();
                // Encoded as PNG and returned as the byte array the send calls take.
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        static string Request(string more = "")
        {
            // Reference 12.50 comes back as the Amount value. The more argument is spliced in
            // before the closing tag to add IqaSetId or ReadMicr.
            return "<Request>" + Micr + "<Reference>12.50</Reference>" + more + "</Request>";
        }

        static XElement Field(XDocument result, string name)
        {
            // SingleOrDefault gives null when the field is absent and throws if the name occurs
            // twice.
            return result.Descendants("Field").SingleOrDefault(f => (string)f.Element("Name") == name);
        }

        static string Test(XDocument result, string group, string name)
        {
            // Casting to string yields the test's text, or null when no test of that name exists,
            // so a missing test can be asserted with Null.
            return (string)result.Descendants(group).Elements("Test").SingleOrDefault(t => (string)t.Attribute("Name") == name);
        }

        static string ErrorCode(XDocument result)
        {
            // Single requires exactly one ErrorCode in the result, whether it succeeded or not.
            return (string)result.Descendants("ErrorCode").Single();
        }

        static string DocId(XDocument result)
        {
            // The DocID sits under Request, which lets results received in any order be matched to
            // their sends.
            return (string)result.Root.Element("Request").Element("DocID");
        }

        static string EngineText(int code)
        {
            string text;
            // The engine's own message for a code, so error results and log lines can be compared
            // with it.
            OrboInfra.Orbocar.orbocar_perror(code, out text, 2048);
            return text;
        }

        static bool WaitFor(Func<bool> condition)
        {
            // Polls every 10 ms for up to 10 seconds. Returns true as soon as the condition holds
            // and false when time runs out.
            for (Stopwatch watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < 10000; Thread.Sleep(10))
                if (condition())
                    return true;
            return false;
        }

        static Thread EngineThread(VelsaZa bridge)
        {
            // Reads the non-public OrboEngineThread field. If that field is renamed, GetField
            // returns null and this throws a NullReferenceException.
            return (Thread)typeof(VelsaZa).GetField("OrboEngineThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bridge);
        }

        [Fact]
        public void Lifecycle_EngineRunsWhileThereIsWorkAndEveryThreadEnds()
        {
            VelsaZa bridge = Start();
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                // The engine comes up after start-up even with nothing queued.
                Assert.True(WaitFor(bridge.OrboIsEngineAlive));
                Assert.False(bridge.OrboHasItems());
                // With nothing to do the engine closes after SleepOnShutdown and its thread ends.
                Assert.True(EngineThread(bridge).Join(5000));
                Assert.False(bridge.OrboIsEngineAlive());

                // OrboPrimer wakes the engine again after it closed for lack of work.
                bridge.OrboPrimer();
                Assert.True(WaitFor(bridge.OrboIsEngineAlive));
                bridge.OrboSendAsync("L1", Check(), Check(), Request());
                // OrboHasItems turns true for the async item, and OrboClear empties the queue at
                // once.
                Assert.True(WaitFor(bridge.OrboHasItems));
                bridge.OrboClear();
                Assert.False(bridge.OrboHasItems());
            }
            finally
            {
                bridge.OrboShutdown();
            }
            // After shutdown the engine thread must end within 5 seconds, and the engine must
            // report itself not alive.
            Assert.True(EngineThread(bridge).Join(5000));
            Assert.False(bridge.OrboIsEngineAlive());
        }

        [Fact]
        public void Lifecycle_ARequestAfterShutdownLeavesNoEngineThreadRunning()
        {
            VelsaZa bridge = Start();
            bridge.OrboStartup(eEnvironment.eCentralized);
            Assert.True(WaitFor(bridge.OrboIsEngineAlive));
            bridge.OrboShutdown();
            // Confirms the shutdown ended the first engine thread before the new request is sent.
            Assert.True(EngineThread(bridge).Join(5000));
            try
            {
                // The stop holds until the next OrboStartup: the engine thread that wakes for
                // this request ends with it still queued.
                bridge.OrboSendAsync("S1", Check(), Check(), Request());
                Assert.True(EngineThread(bridge).Join(10000));
            }
            finally
            {
                bridge.OrboShutdown();
            }
        }

        [Fact]
        public void SendSync_ReturnsTheRecognitionResultOfThatDocument()
        {
            VelsaZa bridge = Start();
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                // Front and back are both given, and the sync call returns DOC-1's full result as
                // XML.
                XDocument result = XDocument.Parse(bridge.OrboSendSync("DOC-1", Check(), Check(), Request()));

                Assert.Equal("DOC-1", DocId(result));
                Assert.Equal("Success", (string)result.Root.Element("Response").Attribute("Status"));
                Assert.Equal("0", ErrorCode(result));
                Assert.Equal("Personal", (string)result.Descendants("DocType").Single());
                XElement micr = Field(result, "ACR_Codeline1");
                // Each Field holds exactly these four children, in this order.
                Assert.Equal(new[] { "Name", "Value", "Confidence", "Accepted" }, micr.Elements().Select(e => e.Name.LocalName));
                // The value is built from the request's MICR, padded as in MicrAsSent. Its
                // confidence is 100 because the image carries MICR ink.
                Assert.Equal(MicrAsSent, (string)micr.Element("Value"));
                Assert.Equal("100", (string)micr.Element("Confidence"));
                Assert.Equal("True", (string)micr.Element("Accepted"));
                // Amount comes from the request's Reference of 12.50.
                Assert.Equal("12.50", (string)Field(result, "Amount").Element("Value"));
                Assert.Equal("True", (string)Field(result, "Amount").Element("Accepted"));
                // The default profile tests every front field; this check's legal amount line is blank.
                Assert.Equal("Passed", Test(result, "UsabilityTests", "MICRLine"));
                Assert.Equal("Passed", Test(result, "UsabilityTests", "CourtesyAmount"));
                Assert.Equal("Failed", Test(result, "UsabilityTests", "LegalAmount"));
                Assert.Equal("Passed", Test(result, "QualityTests", "MinSize"));
            }
            finally
            {
                bridge.OrboShutdown();
            }
        }

        [Fact]
        public void SendSync_RecognitionFollowsTheImageAndARefusedImageGivesAnErrorResult()
        {
            VelsaZa bridge = Start();
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                // Without MICR ink the value still comes from the request, but confidence is 0,
                // the field is not accepted and the MICRLine test fails. The inked amount box
                // stays accepted, and a null back image is taken.
                XDocument noMicrInk = XDocument.Parse(bridge.OrboSendSync("DOC-2", Check(micrInk: false), null, Request()));
                Assert.Equal(MicrAsSent, (string)Field(noMicrInk, "ACR_Codeline1").Element("Value"));
                Assert.Equal("0", (string)Field(noMicrInk, "ACR_Codeline1").Element("Confidence"));
                Assert.Equal("False", (string)Field(noMicrInk, "ACR_Codeline1").Element("Accepted"));
                Assert.Equal("Failed", Test(noMicrInk, "UsabilityTests", "MICRLine"));
                Assert.Equal("True", (string)Field(noMicrInk, "Amount").Element("Accepted"));

                // Three bytes that form no image. The engine refuses them, and the result keeps
                // DOC-3 with Status Error and a non-zero code whose engine text is the
                // ErrorMessage.
                XDocument refused = XDocument.Parse(bridge.OrboSendSync("DOC-3", new byte[] { 1, 2, 3 }, null, Request()));
                Assert.Equal("DOC-3", DocId(refused));
                Assert.Equal("Error", (string)refused.Root.Element("Response").Attribute("Status"));
                Assert.NotEqual("0", ErrorCode(refused));
                Assert.Equal(EngineText(int.Parse(ErrorCode(refused))), (string)refused.Descendants("ErrorMessage").Single());
            }
            finally
            {
                bridge.OrboShutdown();
            }
        }

        [Fact]
        public void SendAsync_RecvAsyncReturnsEachResultThen10055()
        {
            VelsaZa bridge = Start();
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                foreach (string docId in new[] { "A1", "A2", "A3" })
                    Assert.Equal(0, bridge.OrboSendAsync(docId, Check(), Check(), Request()));

                List<string> received = new List<string>();
                // Three receives take the three results. Their order is not fixed, so the IDs are
                // compared after sorting.
                for (int i = 0; i < 3; i++)
                {
                    XDocument result = XDocument.Parse(bridge.OrboRecvAsync());
                    Assert.Equal("0", ErrorCode(result));
                    received.Add(DocId(result));
                }
                Assert.Equal(new[] { "A1", "A2", "A3" }, received.OrderBy(d => d));
                // With every result taken, a fourth receive returns a result with ErrorCode 10055.
                Assert.Equal("10055", ErrorCode(XDocument.Parse(bridge.OrboRecvAsync())));
            }
            finally
            {
                bridge.OrboShutdown();
            }
        }

        [Fact]
        public void RecvByDocID_TakesAnAsyncResultOutOfTheReceiveOrder()
        {
            VelsaZa bridge = Start();
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                bridge.OrboSendAsync("B1", Check(), null, Request());
                bridge.OrboSendAsync("B2", Check(), null, Request());
                // B1 is taken by DocID although B2 is also pending, and the plain receive then
                // yields B2.
                Assert.Equal("B1", DocId(XDocument.Parse(bridge.OrboRecvByDocID("B1"))));
                Assert.Equal("B2", DocId(XDocument.Parse(bridge.OrboRecvAsync())));
            }
            finally
            {
                bridge.OrboShutdown();
            }
            // The next receive took B2 at once, not first the ID of the result already taken.
            using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.DoesNotContain("Couldn't get Results for DocID:B1", reader.ReadToEnd());
        }

        [Fact]
        public void SendAsync_ARequestWithoutDocIdIsDroppedAndTheNextIsRecognised()
        {
            VelsaZa bridge = Start();
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                // A request with a null DocID is dropped. Join waits until the idle engine's
                // thread ends, so nothing of that request is still being handled.
                bridge.OrboSendAsync(null, Check(), Check(), Request());
                Assert.True(EngineThread(bridge).Join(5000));

                bridge.OrboSendAsync("N2", Check(), Check(), Request());
                // The first result received is N2's, so the dropped request left no result behind.
                XDocument result = XDocument.Parse(bridge.OrboRecvAsync());
                Assert.Equal("N2", DocId(result));
                Assert.Equal("0", ErrorCode(result));
            }
            finally
            {
                bridge.OrboShutdown();
            }
        }

        [Fact]
        public void SendAsyncFrontOnly_BothFormsReachTheEngineWithTheirReference()
        {
            VelsaZa bridge = Start();
            string front = Path.Combine(VelsaZaConfig.Folder, "front.png");
            // A PNG file on disk for the FromFile variant, in the test's own folder.
            File.WriteAllBytes(front, Check());
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                // F1 passes bytes with amount "$12.34", and F2 passes a file path with "7.00". The
                // results show the dollar sign removed, and F2's short codeline padded to the
                // MicrAsSent form.
                bridge.OrboSendAsyncFrontOnly("F1", Check(), "011000015.1001..123456789", "sorter", "bank", "scanner", "$12.34", null, null, 0);
                bridge.OrboSendAsyncFrontOnlyFromFile("F2", front, "011000015.1002..123456789", "sorter", "bank", "scanner", "7.00", null, null);

                Dictionary<string, XDocument> results = new Dictionary<string, XDocument>();
                for (int i = 0; i < 2; i++)
                {
                    XDocument result = XDocument.Parse(bridge.OrboRecvAsync());
                    // Keyed by DocID, so arrival order does not matter; Add throws if the same ID
                    // comes back twice.
                    results.Add(DocId(result), result);
                }
                Assert.Equal("12.34", (string)Field(results["F1"], "Amount").Element("Value"));
                Assert.Equal("7.00", (string)Field(results["F2"], "Amount").Element("Value"));
                Assert.Equal("011000015.001002.0000000000.0000000123456789", (string)Field(results["F2"], "ACR_Codeline1").Element("Value"));
            }
            finally
            {
                bridge.OrboShutdown();
            }
        }

        [Fact]
        public void IqaProfile_ChosenByIqaSetIdChangesWhatIsTested()
        {
            // A profile folder named relative to the working directory, without a trailing separator.
            string profiles = "velsaza-profiles-" + Guid.NewGuid().ToString("N");
            // VelsaZaConfig's default folder ends in a separator, and this one does not; the
            // asserts below show Dark.xml is still found.
            Directory.CreateDirectory(profiles);
            VelsaZa bridge = Start("IQUAProfiles:" + profiles);
            // Profile Dark, chosen by IqaSetId Dark, has one usability field (car) and two
            // detectors: too_dark at 40 and too_bright at 99.
            File.WriteAllText(Path.Combine(profiles, "Dark.xml"),
                "<Profile><UsabilityFields><Field n=\"car\"><Threshold>50</Threshold></Field></UsabilityFields>"
                + "<Quality><Detector n=\"too_dark\" auto=\"True\"><metric_threshold1>40</metric_threshold1></Detector>"
                + "<Detector n=\"too_bright\" auto=\"True\"><metric_threshold1>99</metric_threshold1></Detector></Quality></Profile>");
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                // Without an IqaSetId the default profile applies. It gives grey-90 paper no
                // darkness test, only MinSize.
                XDocument standard = XDocument.Parse(bridge.OrboSendSync("P0", Check(paper: 90), null, Request()));
                Assert.Null(Test(standard, "QualityTests", "FrontTooDark"));
                Assert.Equal("Passed", Test(standard, "QualityTests", "MinSize"));

                XDocument dark = XDocument.Parse(bridge.OrboSendSync("P1", Check(paper: 90), null, Request("<IqaSetId>Dark</IqaSetId>")));
                // Under the profile only its two detectors are reported, in this order. Grey 90
                // fails too_dark and passes too_bright.
                Assert.Equal(new[] { "FrontTooDark", "FrontTooLight" }, dark.Descendants("QualityTests").Elements("Test").Select(t => (string)t.Attribute("Name")));
                Assert.Equal("Failed", Test(dark, "QualityTests", "FrontTooDark"));
                Assert.Equal("Passed", Test(dark, "QualityTests", "FrontTooLight"));
                Assert.Equal(new[] { "CourtesyAmount" }, dark.Descendants("UsabilityTests").Elements("Test").Select(t => (string)t.Attribute("Name")));
                // The profile reads no MICR unless the request forces it.
                Assert.Null(Field(dark, "ACR_Codeline1"));

                // White paper passes too_dark, and ReadMicr True brings the MICR field back
                // despite the profile.
                XDocument forced = XDocument.Parse(bridge.OrboSendSync("P2", Check(), null, Request("<IqaSetId>Dark</IqaSetId><ReadMicr>True</ReadMicr>")));
                Assert.Equal(MicrAsSent, (string)Field(forced, "ACR_Codeline1").Element("Value"));
                Assert.Equal("Passed", Test(forced, "QualityTests", "FrontTooDark"));
            }
            finally
            {
                bridge.OrboShutdown();
                // Removes the relative folder from the working directory, even when an assertion
                // failed.
                Directory.Delete(profiles, true);
            }
        }

        [Fact]
        public void IqaProfile_QualityBeforeUsabilityFieldsKeepsBoth()
        {
            string profiles = "velsaza-profiles-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(profiles);
            VelsaZa bridge = Start("IQUAProfiles:" + profiles);
            // Same settings as Dark.xml, but with Quality before UsabilityFields; both sections
            // must still take effect.
            File.WriteAllText(Path.Combine(profiles, "First.xml"),
                "<Profile><Quality><Detector n=\"too_dark\" auto=\"True\"><metric_threshold1>40</metric_threshold1></Detector></Quality>"
                + "<UsabilityFields><Field n=\"car\"><Threshold>50</Threshold></Field></UsabilityFields></Profile>");
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                XDocument result = XDocument.Parse(bridge.OrboSendSync("Q1", Check(paper: 90), null, Request("<IqaSetId>First</IqaSetId>")));
                Assert.Equal("Failed", Test(result, "QualityTests", "FrontTooDark"));
                Assert.Equal(new[] { "CourtesyAmount" }, result.Descendants("UsabilityTests").Elements("Test").Select(t => (string)t.Attribute("Name")));
            }
            finally
            {
                bridge.OrboShutdown();
                Directory.Delete(profiles, true);
            }
        }

        [Fact]
        public void IqaProfile_AReferenceThatIsNoAmountLeavesTheProfileOfLaterItems()
        {
            VelsaZa bridge = Start();
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                // T1's Reference "on file" is not an amount. T2, queued after it, must still get
                // the default profile, with MICR read and MinSize tested.
                bridge.OrboSendAsync("T1", Check(), Check(), "<Request>" + Micr + "<Reference>on file</Reference></Request>");
                bridge.OrboSendAsync("T2", Check(), Check(), Request());

                Dictionary<string, XDocument> results = new Dictionary<string, XDocument>();
                for (int i = 0; i < 2; i++)
                {
                    XDocument result = XDocument.Parse(bridge.OrboRecvAsync());
                    results.Add(DocId(result), result);
                }
                // With ?. a missing MICR field becomes a failed Equal instead of a
                // NullReferenceException.
                Assert.Equal(MicrAsSent, (string)Field(results["T2"], "ACR_Codeline1")?.Element("Value"));
                Assert.Equal("Passed", Test(results["T2"], "QualityTests", "MinSize"));
            }
            finally
            {
                bridge.OrboShutdown();
            }
        }

        [Fact]
        public void IqaProfile_AProfileNameIsNotSentAsTheReference()
        {
            VelsaZa bridge = Start();
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                // IqaSetId 7 with no Reference. The Amount field must exist with an empty value,
                // so 7 was not taken as the amount.
                XDocument result = XDocument.Parse(bridge.OrboSendSync("R7", Check(), null, "<Request>" + Micr + "<IqaSetId>7</IqaSetId></Request>"));
                Assert.Equal("", (string)Field(result, "Amount")?.Element("Value"));
            }
            finally
            {
                bridge.OrboShutdown();
            }
        }

        [Fact]
        public void UpdatePortalRef_HandsTheEntriesToTheEngineAndReturnsItsCode()
        {
            VelsaZa bridge = Start();
            try
            {
                // No OrboStartup is needed. Two entries separated by a semicolon, each a routing
                // number and an account separated by a space, return 0, while an empty string
                // returns a non-zero code.
                Assert.Equal(0, bridge.UpdatePortalRef("011000015 123456789;021000021 987654321"));
                Assert.NotEqual(0, bridge.UpdatePortalRef(""));
            }
            finally
            {
                bridge.OrboShutdown();
                // Deletes any updateportalref*.ref files the calls left in the working directory.
                foreach (string refused in Directory.GetFiles(Directory.GetCurrentDirectory(), "updateportalref*.ref"))
                    File.Delete(refused);
            }
        }

        [Fact]
        public void PrintThis_WritesTheLinesUpToTheTraceLevel()
        {
            // The skipped level-4 line below shows this TraceLevel:3 line, not the default 5, is
            // in force.
            VelsaZa bridge = Start("TraceLevel:3");
            try
            {
                // A fresh marker stops lines from earlier runs in the log from matching.
                string marker = Guid.NewGuid().ToString("N");
                bridge.PrintThis(3, -1, "written " + marker);
                bridge.PrintThis(4, -1, "skipped " + marker);
                // With code 4 the line ends with a space and the engine's text for code 4.
                bridge.PrintThis(1, 4, "with code " + marker);

                string text;
                // FileShare.ReadWrite lets the log be read while the bridge's writer still holds
                // it open.
                using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    text = reader.ReadToEnd();
                Assert.Contains("written " + marker, text);
                Assert.DoesNotContain("skipped " + marker, text);
                Assert.Contains("with code " + marker + " " + EngineText(4), text);
                // No line may report that PrintThis itself failed.
                Assert.DoesNotContain("Print-This exception", text);
            }
            finally
            {
                bridge.OrboShutdown();
            }
        }

        [Fact]
        public void ServerNotThisMachine_Gives10099ResultsForThatDocument()
        {
            // With a Servername other than this machine, sync, async and by-DocID receives still
            // return results tagged with the right DocID, each with ErrorCode 10099.
            VelsaZa bridge = Start("Servername:remote-engine");
            try
            {
                bridge.OrboStartup(eEnvironment.eCentralized);
                XDocument sync = XDocument.Parse(bridge.OrboSendSync("R1", Check(), null, Request()));
                Assert.Equal("R1", DocId(sync));
                Assert.Equal("10099", ErrorCode(sync));

                bridge.OrboSendAsync("R2", Check(), null, Request());
                XDocument async = XDocument.Parse(bridge.OrboRecvAsync());
                Assert.Equal("R2", DocId(async));
                Assert.Equal("10099", ErrorCode(async));

                bridge.OrboSendAsync("R3", Check(), null, Request());
                Assert.Equal("R3", DocId(XDocument.Parse(bridge.OrboRecvByDocID("R3"))));
            }
            finally
            {
                bridge.OrboShutdown();
            }
            // Even after these calls, the engine thread must end once the bridge is shut down.
            Assert.True(EngineThread(bridge).Join(10000));
        }
    }
}
