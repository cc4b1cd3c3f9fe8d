/*
 * Runs VelsaZa's fraud calls against a fraud service and reads the FraudResult XML that comes
 * back: sync send, async send with receive, and the pop-up warning mode. Run writes a fresh config
 * with the test's extra lines, starts the bridge, runs the job and shuts the bridge down even on
 * failure. Within bounds each result call to 30 seconds. Accounts come from NewAccount, so the
 * service's duplicate test fires only where a test repeats a request on purpose.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using OrboMain;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The fraud jobs of VelsaZa against the stand-in fraud service. Every check is of an
    /// account of its own, so no other test's check counts as a duplicate.
    /// </summary>
    [Collection("VelsaZa")]
    public class VelsaZaFraudTests
    {
        /// <summary>
        /// Longest wait for any single result or for the warning form, so a hung call fails the
        /// test instead of blocking the run.
        /// </summary>
        static readonly TimeSpan Bound = TimeSpan.FromSeconds(30);
        static readonly byte[] Front = { 0x49, 0x49, 0x2A, 0x00, 0x08, 0x00, 0x00, 0x00 };

        static string NewAccount()
        {
            // The Guid hash is cast to uint, giving a non-negative decimal of up to 10 digits; for
            // example, a hash of -1 becomes 4294967295.
            return ((uint)Guid.NewGuid().GetHashCode()).ToString();
        }

        static string Request(string account, string amount, string documentType = "Personal")
        {
            // Routing number and transit code are fixed, so items differ only by account, amount
            // and DocumentType. Two calls with the same arguments give the same string, which the
            // duplicate test relies on.
            return "<Request><SourceInformation><BankName>Bank</BankName><TellerName>T1</TellerName></SourceInformation>"
                + "<MicrBuffer><RT>011000015</RT><AN>" + account + "</AN><TC>1001</TC></MicrBuffer>"
                + "<ImageInformation><DocumentType>" + documentType + "</DocumentType><Amount>" + amount + "</Amount></ImageInformation></Request>";
        }

        static void Run(Action<VelsaZa> job, params string[] config)
        {
            // PrintThis keeps its log open and Mono refuses to open it again, so each bridge gets a
            // log of its own.
            VelsaZaConfig.Write(config.Concat(new[] { "LogFile:" + Path.Combine(VelsaZaConfig.Folder, Guid.NewGuid().ToString("N") + ".log") }).ToArray());
            // The bridge is created only after the config is written, then started centralized.
            var bridge = new VelsaZa();
            bridge.OrboStartup(eEnvironment.eCentralized);
            try
            {
                job(bridge);
            }
            finally
            {
                bridge.OrboShutdown();
            }
        }

        /// <summary>The FraudResult a call returns within the bound.</summary>
        static XmlDocument Within(Func<string> call)
        {
            // The call runs on a pool thread so Wait can time it out. If the call throws, Wait
            // rethrows the exception wrapped in an AggregateException.
            Task<string> task = Task.Run(call);
            Assert.True(task.Wait(Bound), "no fraud result in time");
            var result = new XmlDocument();
            result.LoadXml(task.Result);
            return result;
        }

        static string Text(XmlDocument result, string path)
        {
            // Returns null instead of throwing when the node is absent, so a missing element shows
            // up as an Equal mismatch.
            return result.SelectSingleNode(path)?.InnerText;
        }

        [Fact]
        public void SyncFraudCheckReturnsTheResultOfItsDocIdWithEveryReportedTest()
        {
            Run(bridge =>
            {
                XmlDocument result = Within(() => bridge.OrboFraudSendSync("D1", Front, Front, Request(NewAccount(), "120")));

                Assert.Equal("D1", Text(result, "/FraudResult/FraudRequest/DocumentID"));
                Assert.Equal("0", Text(result, "/FraudResult/FraudRequest/ErrorCode"));
                Assert.Equal("0", Text(result, "/FraudResult/FraudAnalysis/Score"));
                Assert.Equal("False", Text(result, "/FraudResult/FraudAnalysis/isSuspect"));
                // No test is ignored: each one the service reports is written, and only those.
                var tests = result.SelectNodes("/FraudResult/FraudAnalysis/Tests/*").Cast<XmlNode>().Select(t => t.Name + "=" + t.InnerText);
                // SelectNodes keeps document order, so this also fixes the order in which the
                // tests are written.
                Assert.Equal(new[] { "AmountOutOfRange=0", "Duplicate=0", "MaxAmountThreshold=False" }, tests);
            }, "Enable_Fraud:true");
        }

        [Fact]
        public void AsyncFraudChecksBothComeBackAndTheRepeatIsASuspectDuplicate()
        {
            Run(bridge =>
            {
                string request = Request(NewAccount(), "300");
                bridge.OrboFraudSendAsync("A1", Front, Front, request);
                bridge.OrboFraudSendAsync("A2", Front, Front, request);

                // Results are awaited one at a time. Their arrival order is not fixed, so the
                // checks below compare sorted values and pick the repeat by content rather than by
                // index.
                XmlDocument[] results = { Within(bridge.OrboFraudRecvAsync), Within(bridge.OrboFraudRecvAsync) };

                Assert.NotEqual(Text(results[0], "//DocumentID"), Text(results[1], "//DocumentID"));
                Assert.Equal(new[] { "0", "1" }, results.Select(r => Text(r, "//Tests/Duplicate")).OrderBy(d => d));
                XmlDocument repeat = results.Single(r => Text(r, "//Tests/Duplicate") == "1");
                Assert.Equal("True", Text(repeat, "//isSuspect"));
                // The duplicate is named on the FraudType attribute of isSuspect and takes the
                // score from 0 to 100.
                Assert.Equal("Duplicate", repeat.SelectSingleNode("//isSuspect/@FraudType").Value);
                Assert.Equal("100", Text(repeat, "//Score"));
            }, "Enable_Fraud:true");
        }

        [Fact]
        public void PopUpModeShowsTheWarningForASuspectItem()
        {
            Run(bridge =>
            {
                // Over the personal profile's limit: suspect on its first check.
                bridge.OrboFraudSendAsync("P1", Front, Front, Request(NewAccount(), "20000"));

                Form box = null;
                // Polls the open forms every 100 ms until the titled warning appears or the bound
                // passes.
                for (DateTime end = DateTime.Now + Bound; box == null && DateTime.Now < end; Thread.Sleep(100))
                    box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Fraud Suspect Message");
                Assert.NotNull(box);
                // Close goes through Invoke so it runs on the thread that owns the form's handle.
                box.Invoke((MethodInvoker)box.Close);
            }, "Enable_Fraud:true", "PopUp_Fraud_Warning_To_Screen:true");
        }

        [Fact]
        public void RefusedItemComesBackAsAFailedResultWithTheServiceError()
        {
            Run(bridge =>
            {
                // An empty account number makes the service refuse the item. The sync call still
                // returns a FraudResult for R1 with the service's code 1007, its message and a
                // Failed status.
                XmlDocument result = Within(() => bridge.OrboFraudSendSync("R1", Front, Front, Request("", "120")));

                Assert.Equal("R1", Text(result, "/FraudResult/FraudRequest/DocumentID"));
                Assert.Equal("1007", Text(result, "/FraudResult/FraudRequest/ErrorCode"));
                Assert.Equal("The item has no account number", Text(result, "/FraudResult/FraudRequest/ErrorMessage"));
                Assert.Equal("Failed", Text(result, "/FraudResult/FraudAnalysis/Status"));
            }, "Enable_Fraud:true");
        }

        [Fact]
        public void ItemsUnderMinAmountOrOfANonCheckTypeAreNotSent()
        {
            Run(bridge =>
            {
                string account = NewAccount();
                // With MinAmount:50, 49.99 falls under the floor. M2 meets the amount but its
                // "Deposit" type is not a check type.
                bridge.OrboFraudSendAsync("M1", Front, Front, Request(account, "49.99"));
                bridge.OrboFraudSendAsync("M2", Front, Front, Request(account, "120", "Deposit"));

                // The same check, at MinAmount and of a type that names a check, is sent; had
                // either item above reached the service, it would be a duplicate.
                XmlDocument result = Within(() => bridge.OrboFraudSendSync("M3", Front, Front, Request(account, "50.25", "TravelersCheck")));

                Assert.Equal("M3", Text(result, "//DocumentID"));
                Assert.Equal("0", Text(result, "//Tests/Duplicate"));
            }, "Enable_Fraud:true", "MinAmount:50");
        }
    }
}
