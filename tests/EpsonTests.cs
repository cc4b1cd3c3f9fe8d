/*
 * Drives one scanner controller through connect, scan, cancel, eject and release, using a
 * temporary feeder folder named by an environment variable and a temporary image folder. Each test
 * writes documents into the feeder with Load, calls the controller, then blocks in Until on
 * _states until the wanted state arrives; every controller's StateChanged handler fills _states.
 * Connect also routes CheckScanned and EnvelopeScanned into _results in arrival order. Environment
 * variables are process-wide, so the constructor sets them and Dispose clears them after disposing
 * every controller created. The Scanners collection keeps xUnit from running this class alongside
 * the other class in that collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Vision.CheckImaging.Interface;
using Vision.CheckImaging.ScannerController;
using Vision.CheckImaging.ScannerController.Epson;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Epson controller's jobs against the driver stand-in (stubs/EpsonBankDriver), whose feeder
    /// folder EPSON_FEEDER names.
    /// </summary>
    [Collection("Scanners")]
    public class EpsonTests : IDisposable
    {
        /// <summary>
        /// Shared MICR line; the single-scan test shows it parses to routing 111000025, account
        /// 123456789 and check number 1001.
        /// </summary>
        private const string Micr = ":111000025: 123456789< 1001";
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own fresh feeder and image
        /// folders from NewFolder.
        /// </summary>
        private readonly string _feeder = NewFolder();
        private readonly string _images = NewFolder();
        /// <summary>
        /// States arrive on whatever thread the controller raises them from, and a
        /// BlockingCollection lets Until wait for them with a timeout. One collection serves all
        /// controllers in a test, so states left over from one Until call are seen by the next.
        /// </summary>
        private readonly BlockingCollection<StateChangedEventArgs> _states = new BlockingCollection<StateChangedEventArgs>();
        /// <summary>
        /// Concurrent because handlers run off the test thread; tests read it in enqueue order,
        /// which the queued envelope-then-check test relies on.
        /// </summary>
        private readonly ConcurrentQueue<ScanResult> _results = new ConcurrentQueue<ScanResult>();
        /// <summary>
        /// Every controller created is kept so that Dispose disposes it even when a test fails
        /// before doing so itself.
        /// </summary>
        private readonly List<EpsonTMS1000CheckScannerController> _controllers = new List<EpsonTMS1000CheckScannerController>();

        public EpsonTests()
        {
            Environment.SetEnvironmentVariable("DIGICHECK_FEEDER", null);
            Environment.SetEnvironmentVariable("EPSON_FEEDER", _feeder);
        }

        public void Dispose()
        {
            // Controllers go first so that none is still using the folders when they are deleted
            // recursively.
            _controllers.ForEach(controller => controller.Dispose());
            Environment.SetEnvironmentVariable("EPSON_FEEDER", null);
            Environment.SetEnvironmentVariable("DIGICHECK_FEEDER", null);
            Directory.Delete(_feeder, true);
            Directory.Delete(_images, true);
        }

        [Fact]
        public void ConnectsAndInitializesOnlyWhenPresent()
        {
            // With the variable unset the constructor itself throws, so detection happens at
            // construction and no controller is recorded for Dispose.
            Environment.SetEnvironmentVariable("EPSON_FEEDER", null);
            Assert.Throws<ScannerNotFoundException>(() => new EpsonTMS1000CheckScannerController(Config()));

            Environment.SetEnvironmentVariable("EPSON_FEEDER", _feeder);
            var controller = new EpsonTMS1000CheckScannerController(Config());
            _controllers.Add(controller);
            // The handler is attached before TryConnectScanner so that PendingInitialization, the
            // first state, is not missed.
            controller.StateChanged += (sender, e) => _states.Add(e);
            controller.TryConnectScanner(true);

            var states = Until(ScannerControllerState.Initialized);
            Assert.Equal(new[] { ScannerControllerState.PendingInitialization, ScannerControllerState.Initialized }, states.Select(e => e.State).ToArray());
            Assert.Equal("Scanner initialized.", states.Last().Message);
        }

        [Fact]
        public void ScanCheckGivesOneDocumentsMicrImagesAndKey()
        {
            var controller = Connect();
            // Two documents are loaded but ScanCheck takes only one. A width of 60 against 50
            // makes a's images differ in bytes from b's, so AssertImages proves which document was
            // stored.
            byte[][] images = Load("a", Micr, 60);
            Load("b", Micr, 50);
            var key = Guid.NewGuid();

            controller.ScanCheck(key);

            // Until also drains the states before Initialized.
            Assert.Equal("Check scan completed", Until(ScannerControllerState.Initialized).Last().Message);
            var result = Assert.IsType<CheckScanResult>(Assert.Single(_results));
            Assert.Equal(key, result.Key);
            Assert.Equal(Micr, result.MICRLine);
            Assert.Equal("111000025", result.MICRInfo.RoutingNumber);
            Assert.Equal("123456789", result.MICRInfo.AccountNumber);
            Assert.Equal("1001", result.MICRInfo.CheckNumber);
            // In a fresh image folder the first document gets id 2, and front and back share that
            // id.
            AssertImages(result, images, "2_CheckFront.bmp", "2_CheckBack.bmp");
            // Only b's three files remain, so the feeder was taken in name order and the scanned
            // document's files were removed.
            Assert.Equal(new[] { "b.back.bmp", "b.front.bmp", "b.micr" }, Directory.GetFiles(_feeder).Select(Path.GetFileName).OrderBy(name => name));
        }

        [Fact]
        public void ScanAllLoadedChecksGivesOneResultPerDocument()
        {
            var controller = Connect();
            Load("1", ":111000025: 100< 1001", 60);
            Load("2", ":111000025: 200< 1002", 60);
            Load("3", ":111000025: 300< 1003", 60);

            controller.ScanAllLoadedChecks();

            Assert.Equal("Check scanning completed.  Feeder empty.", Until(ScannerControllerState.Initialized).Last().Message);
            var results = _results.Cast<CheckScanResult>().ToList();
            Assert.Equal(new[] { "1001", "1002", "1003" }, results.Select(result => result.MICRInfo.CheckNumber));
            // ScanAllLoadedChecks takes no key, yet each result carries its own, so three distinct
            // keys are expected.
            Assert.Equal(3, results.Select(result => result.Key).Distinct().Count());
            // Ids 2, 3 and 4 show one id per document, advancing in feeder order.
            Assert.Equal(new[] { "2_CheckFront.bmp", "3_CheckFront.bmp", "4_CheckFront.bmp" }, results.Select(result => result.ImageInfos[0].ImageName));
            Assert.Empty(Directory.GetFiles(_feeder));
        }

        [Fact]
        public void ScanEnvelopeGivesEnvelopeSidesAndTheMicrReadErrorAndABatchAfterItGivesChecks()
        {
            var controller = Connect();
            // No MICR file is written for the envelope; a width of 90 sets its images apart.
            byte[][] images = Load("envelope", null, 90);
            var key = Guid.NewGuid();
            ScanResult envelope = null;
            var checks = new ConcurrentQueue<CheckScanResult>();
            controller.EnvelopeScanned += (sender, e) => envelope = e.EnvelopeScanResult;
            controller.CheckScanned += (sender, e) => checks.Enqueue(e.CheckScanResult);

            controller.ScanEnvelope(key);

            Until(ScannerControllerState.Initialized);
            Assert.Same(envelope, Assert.Single(_results));
            Assert.Equal(key, envelope.Key);
            // The envelope result is a CheckScanResult whose MICRLine holds the read-error text.
            Assert.Equal("(MicrNotRead)", ((CheckScanResult)envelope).MICRLine);
            AssertImages(envelope, images, "2_EnvelopeFront.bmp", "2_EnvelopeBack.bmp");

            Load("1", ":111000025: 100< 1001", 60);
            Load("2", ":111000025: 200< 1002", 60);
            controller.ScanAllLoadedChecks();

            Until(ScannerControllerState.Initialized);
            // Check ids continue at 3 and 4 after the envelope's 2, so envelopes and checks share
            // one id counter within the controller.
            Assert.Equal(new[] { "3_CheckFront.bmp", "4_CheckFront.bmp" }, checks.Select(check => check.ImageInfos[0].ImageName));
            // Removing the checks leaves exactly the envelope, so _results held three entries and
            // no extra one.
            Assert.Same(envelope, Assert.Single(_results.Except(checks)));
        }

        [Fact]
        public void CancelStopsTheBatchThenEjectAndReleaseEndTheSession()
        {
            var controller = Connect();
            Load("1", Micr, 60);
            Load("2", Micr, 60);
            Load("3", Micr, 60);
            // Cancelling inside the first CheckScanned handler stops the batch after that
            // document. Connect's handler was subscribed earlier, and the test expects that
            // document's result to be queued.
            controller.CheckScanned += (sender, e) => controller.CancelScan();

            controller.ScanAllLoadedChecks();

            var states = Until(ScannerControllerState.Initialized);
            // Cancellation shows as CancelScanning between Scanning and Initialized, with no
            // Error.
            Assert.Equal(new[] { ScannerControllerState.Scanning, ScannerControllerState.CancelScanning, ScannerControllerState.Initialized }, states.Select(e => e.State).ToArray());
            Assert.Equal("Check scanning cancelled.", states.Last().Message);
            Assert.Single(_results);
            // Six files are two untouched documents of three files each.
            Assert.Equal(6, Directory.GetFiles(_feeder).Length);

            // Eject reports Ejecting then Initialized and leaves the scanner connected with its
            // model still reported.
            controller.Eject();
            Assert.Equal(new[] { ScannerControllerState.Ejecting, ScannerControllerState.Initialized }, Until(ScannerControllerState.Initialized).Select(e => e.State).ToArray());
            Assert.True(controller.IsCheckScannerConnected(out string model));
            Assert.Equal("TM-S1000U", model);

            // Dispose ends the session with Released; after that the connection check reports
            // false.
            controller.Dispose();
            Assert.Equal("Scanner released", Until(ScannerControllerState.Released).Last().Message);
            Assert.False(controller.IsCheckScannerConnected(out model));
        }

        [Fact]
        public void CancelDuringASingleScanLetsTheNextScanRun()
        {
            var controller = Connect();
            Load("1", Micr, 60);
            Load("2", Micr, 60);
            // Each ScanCheck reaches its document's CheckScanned, where the handler cancels. The
            // first scan reports cancellation, yet the second still runs, so a cancel does not
            // carry over into the next job.
            controller.CheckScanned += (sender, e) => controller.CancelScan();

            controller.ScanCheck(null);
            Assert.Equal("Check scan cancelled", Until(ScannerControllerState.Initialized).Last().Message);
            controller.ScanCheck(null);
            Until(ScannerControllerState.Initialized);
            Assert.Equal(2, _results.Count);
        }

        [Fact]
        public void AnEnvelopeAndACheckQueuedTogetherKeepTheirOwnKeysAndEvents()
        {
            var controller = Connect();
            Load("1", null, 90);
            Load("2", Micr, 60);
            Guid envelopeKey = Guid.NewGuid(), checkKey = Guid.NewGuid();
            ScanResult envelope = null;
            controller.EnvelopeScanned += (sender, e) => envelope = e.EnvelopeScanResult;

            // Both calls are made before either finishes. Each job ends with its own Initialized,
            // so Until is called twice.
            controller.ScanEnvelope(envelopeKey);
            controller.ScanCheck(checkKey);

            Until(ScannerControllerState.Initialized);
            Until(ScannerControllerState.Initialized);
            // The null-conditional makes a missing envelope event fail as an inequality rather
            // than as a NullReferenceException.
            Assert.Equal(envelopeKey, envelope?.Key);
            Assert.Equal(new[] { envelopeKey, checkKey }, _results.Select(result => result.Key));
        }

        [Fact]
        public void EmptyFeederScansNothingAndKeepsTheScanner()
        {
            var controller = Connect();

            // An empty feeder ends a batch normally, but a single scan with nothing to take goes
            // to Error with its own message. The scanner stays connected, and Eject still returns
            // it to Initialized.
            controller.ScanAllLoadedChecks();
            Assert.Equal("Check scanning completed.  Feeder empty.", Until(ScannerControllerState.Initialized).Last().Message);

            controller.ScanCheck(null);
            Assert.Equal("Could not scan check", Until(ScannerControllerState.Error).Last().Message);
            Assert.Empty(_results);
            Assert.True(controller.IsCheckScannerConnected(out string model));

            controller.Eject();
            Until(ScannerControllerState.Initialized);
        }

        [Fact]
        public void NewControllerContinuesTheImageIdsInTheFolder()
        {
            var first = Connect();
            byte[][] images = Load("a", Micr, 60);
            first.ScanCheck(null);
            Until(ScannerControllerState.Initialized);
            // The first controller's Released state is drained so that the second Connect's Until
            // starts at the new controller's states.
            first.Dispose();
            Until(ScannerControllerState.Released);

            var second = Connect();
            Load("b", Micr, 50);
            second.ScanCheck(null);
            Until(ScannerControllerState.Initialized);

            // The new controller starts at 3 because 2_CheckFront.bmp already exists in the image
            // folder. That file keeps a's bytes rather than being overwritten by b's narrower
            // image.
            Assert.Equal("3_CheckFront.bmp", _results.Last().ImageInfos[0].ImageName);
            Assert.Equal(images[0], File.ReadAllBytes(Path.Combine(_images, "2_CheckFront.bmp")));
        }

        private CheckConfiguration Config()
        {
            // Default configuration with only the image directory moved to this test's folder.
            var config = CheckConfiguration.GetDefaultConfiguration();
            config.ImageDirectory = _images;
            return config;
        }

        /// <summary>
        /// A controller on the stand-in, connected and initialized, whose events are collected.
        /// </summary>
        private EpsonTMS1000CheckScannerController Connect()
        {
            var controller = new EpsonTMS1000CheckScannerController(Config());
            _controllers.Add(controller);
            // Handlers are attached before connecting, and Until then drains the start-up states,
            // so each test's first Until sees only its own job.
            controller.StateChanged += (sender, e) => _states.Add(e);
            controller.CheckScanned += (sender, e) => _results.Enqueue(e.CheckScanResult);
            controller.EnvelopeScanned += (sender, e) => _results.Enqueue(e.EnvelopeScanResult);
            controller.TryConnectScanner(true);
            Until(ScannerControllerState.Initialized);
            return controller;
        }

        /// <summary>
        /// The state changes up to and including the first one to the given state.
        /// </summary>
        private List<StateChangedEventArgs> Until(ScannerControllerState state)
        {
            var seen = new List<StateChangedEventArgs>();
            // The ten-second timeout applies to each wait for the next event, not to the whole
            // call. Taken events are removed, and any that come after the wanted state stay queued
            // for the next call.
            while (_states.TryTake(out StateChangedEventArgs e, TimeSpan.FromSeconds(10)))
            {
                seen.Add(e);
                if (e.State == state)
                    return seen;
            }
            // The message lists every state seen, which shows where a job stopped.
            throw new TimeoutException($"No {state}; saw {string.Join(", ", seen.Select(e => e.State + " " + e.Message))}");
        }

        /// <summary>
        /// Puts one document in the feeder: its MICR line (none for an envelope) and front and back images.
        /// </summary>
        private byte[][] Load(string stem, string micr, int width)
        {
            if (micr != null)
                File.WriteAllText(Path.Combine(_feeder, stem + ".micr"), micr + "\n");
            // Heights 40 and 30 make front and back differ in bytes. The bytes are returned so
            // that tests can compare the stored copies.
            byte[][] images = { Bmp(width, 40), Bmp(width, 30) };
            File.WriteAllBytes(Path.Combine(_feeder, stem + ".front.bmp"), images[0]);
            File.WriteAllBytes(Path.Combine(_feeder, stem + ".back.bmp"), images[1]);
            return images;
        }

        private void AssertImages(ScanResult result, byte[][] images, string front, string back)
        {
            // Names come front then back, and the stored files must equal the loaded bytes, so the
            // BMP content is kept unchanged.
            Assert.Equal(new[] { front, back }, result.ImageInfos.Select(info => info.ImageName));
            Assert.All(result.ImageInfos, info => Assert.Equal(ImageType.Bmp, info.ImageType));
            Assert.Equal(images[0], File.ReadAllBytes(Path.Combine(_images, front)));
            Assert.Equal(images[1], File.ReadAllBytes(Path.Combine(_images, back)));
        }

        private static byte[] Bmp(int width, int height)
        {
            // A blank bitmap saved as BMP; only its size distinguishes one image from another.
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Bmp);
                return stream.ToArray();
            }
        }

        private static string NewFolder()
        {
            // GetRandomFileName gives each folder its own name. The folder is created at once so
            // that the controller and Dispose can rely on it existing.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
