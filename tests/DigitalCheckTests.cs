/*
 * Tests check scanner model detection and the scanning controller by driving it from a feeder
 * folder that an environment variable points at. Each fed document is a set of files (MICR text,
 * size, and tif and jpg images per side) that a scan consumes and turns into result images in a
 * second folder. Every controller event is pushed into one blocking queue, and the tests read it
 * in order through Next, which drops events that do not match what it is waiting for. Dispose
 * releases each controller, waits for it to settle, clears the environment variables and deletes
 * both folders. The "Scanners" collection keeps these tests from running in parallel with others
 * that change the same environment variables.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Vision.CheckImaging.Interface;
using Vision.CheckImaging.ScannerController;
using Vision.CheckImaging.ScannerController.DigitalCheck;
using Vision.CheckImaging.ScannerController.Epson;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The DigitalCheck controller and model detection against the checkscan stand-in, fed from a
    /// temporary folder named by DIGICHECK_FEEDER.
    /// </summary>
    [Collection("Scanners")]
    public class DigitalCheckTests : IDisposable
    {
        /// <summary>
        /// The MICR line the tests expect back; the scan splits it into routing, account and check
        /// number as asserted in ScanCheckRaisesTheCheckWithItsImagesOnDisk.
        /// </summary>
        private const string Micr = ":111000025: 123456789< 1001";
        private readonly string _feeder = NewFolder();
        private readonly string _images = NewFolder();
        /// <summary>
        /// Every controller a test creates is kept here so Dispose can release it, including
        /// controllers returned by detection.
        /// </summary>
        private readonly List<ICheckScannerController> _controllers = new List<ICheckScannerController>();
        /// <summary>
        /// Events arrive from the controller's threads; the blocking queue hands them to the test
        /// thread in the order raised.
        /// </summary>
        private readonly BlockingCollection<EventArgs> _events = new BlockingCollection<EventArgs>();

        public DigitalCheckTests()
        {
            // Sets the feeder variable before any controller is created, so detection and
            // connection find the feeder folder.
            Environment.SetEnvironmentVariable("DIGICHECK_FEEDER", _feeder);
        }

        public void Dispose()
        {
            foreach (var controller in _controllers)
            {
                // Waits up to five seconds for each controller to reach Released or Error before
                // the folders it uses are deleted below.
                controller.Dispose();
                SpinWait.SpinUntil(() => controller.State == ScannerControllerState.Released
                    || controller.State == ScannerControllerState.Error, 5000);
            }
            // Both feeder variables are cleared because a detection test sets the second one.
            Environment.SetEnvironmentVariable("DIGICHECK_FEEDER", null);
            Environment.SetEnvironmentVariable("EPSON_FEEDER", null);
            Directory.Delete(_feeder, true);
            Directory.Delete(_images, true);
        }

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "digicheck-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Puts a document into the feeder: its MICR line (none for an envelope), its size and a
        /// tif and jpg image for each side. Returns the front tif's bytes.
        /// </summary>
        private byte[] Feed(string stem, string micr, string size = "6.0 x 2.8")
        {
            // An envelope is fed with no MICR file; the size and image files are still written.
            if (micr != null)
                File.WriteAllText(Path.Combine(_feeder, stem + ".micr"), micr + "\n");
            File.WriteAllText(Path.Combine(_feeder, stem + ".size"), size);
            foreach (string side in new[] { "front", "back" })
            {
                using (var bitmap = new Bitmap(120, 56))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawString(stem + " " + side, SystemFonts.DefaultFont, Brushes.Black, 2, 2);
                    // Each side is saved as both tif and jpg from one bitmap, so a memory scan can
                    // return both formats.
                    bitmap.Save(Path.Combine(_feeder, $"{stem}.{side}.tif"), ImageFormat.Tiff);
                    bitmap.Save(Path.Combine(_feeder, $"{stem}.{side}.jpg"), ImageFormat.Jpeg);
                }
            }
            return File.ReadAllBytes(Path.Combine(_feeder, stem + ".front.tif"));
        }

        private CheckConfiguration Config()
        {
            CheckConfiguration config = CheckConfiguration.GetDefaultConfiguration();
            config.ImageDirectory = _images;
            return config;
        }

        private ICheckScannerController Open(CheckConfiguration config)
        {
            var controller = new DigiCheckScannerController(config);
            _controllers.Add(controller);
            Listen(controller);
            return controller;
        }

        private void Listen(ICheckScannerController controller)
        {
            // All four event kinds go into the same queue, so Next sees state changes, feedback
            // and scan results interleaved in the order raised.
            controller.StateChanged += (sender, e) => _events.Add(e);
            controller.Feedback += (sender, e) => _events.Add(e);
            controller.CheckScanned += (sender, e) => _events.Add(e);
            controller.EnvelopeScanned += (sender, e) => _events.Add(e);
        }

        private ICheckScannerController Initialized(CheckConfiguration config)
        {
            ICheckScannerController controller = Open(config);
            // Connecting is only checked through the events: the helper waits for the Initialized
            // state and asserts its message.
            controller.TryConnectScanner(true);
            Assert.Equal("Scanner initialized.", State(ScannerControllerState.Initialized).Message);
            return controller;
        }

        /// <summary>
        /// Takes events up to the first of type T that matches; fails after ten quiet seconds.
        /// </summary>
        private T Next<T>(Func<T, bool> match = null) where T : EventArgs
        {
            // Each wait lasts up to ten seconds for the next event. Events that do not match are
            // taken and dropped, so a later wait cannot see them and a test must ask for events in
            // the order they occur.
            while (_events.TryTake(out EventArgs e, 10000))
            {
                if (e is T found && (match == null || match(found)))
                    return found;
            }
            throw new TimeoutException("No " + typeof(T).Name);
        }

        private StateChangedEventArgs State(ScannerControllerState state)
        {
            return Next<StateChangedEventArgs>(e => e.State == state);
        }

        private string Feedback(string start)
        {
            return Next<CheckFeedbackEventArgs>(e => e.Message.StartsWith(start)).Message;
        }

        [Fact]
        public void DetectFindsTheDigitalCheckScanner()
        {
            var detector = new BaseCheckScannerController();
            detector.Feedback += (sender, e) => _events.Add(e);
            // Detection with the first feeder variable set returns the first model's type and a
            // ready controller through the out parameter, and announces the model as feedback.
            CheckScannerType type = detector.DetectScannerModel(Config(), out ICheckScannerController controller);
            _controllers.Add(controller);

            Assert.Equal(CheckScannerType.DigiCheckTS240, type);
            Assert.IsType<DigiCheckScannerController>(controller);
            Feedback("Scanner detected.  Model: DigiCheck TellerScan TS240");
        }

        [Fact]
        public void DetectMovesOnToEpsonThenReportsNoDevice()
        {
            // With only the second feeder variable set, detection moves on and returns the second
            // model's controller type.
            Environment.SetEnvironmentVariable("DIGICHECK_FEEDER", null);
            Environment.SetEnvironmentVariable("EPSON_FEEDER", _feeder);
            var detector = new BaseCheckScannerController();
            detector.StateChanged += (sender, e) => _events.Add(e);
            Assert.Equal(CheckScannerType.EpsonTMS1000, detector.DetectScannerModel(Config(), out ICheckScannerController epson));
            _controllers.Add(epson);
            Assert.IsType<EpsonTMS1000CheckScannerController>(epson);

            Environment.SetEnvironmentVariable("EPSON_FEEDER", null);
            // With neither variable set, detection returns NoDeviceDetected, a null controller and
            // an Error state carrying the message.
            Assert.Equal(CheckScannerType.NoDeviceDetected, detector.DetectScannerModel(Config(), out ICheckScannerController none));
            Assert.Null(none);
            Assert.Equal("No digital check scanner detected", State(ScannerControllerState.Error).Message);
        }

        [Fact]
        public void ConnectInitializesWithTheDefaultConfiguration()
        {
            CheckConfiguration config = CheckConfiguration.GetDefaultConfiguration();
            // This test uses the default image folder from the app settings instead of the
            // temporary one, and connecting creates that folder if needed.
            Assert.EndsWith(ConfigurationManager.AppSettings["CheckImageSavePath"], config.ImageDirectory);

            Initialized(config);
            Assert.True(Directory.Exists(config.ImageDirectory));
        }

        [Theory]
        [InlineData(EndorsementMode.Print)]
        [InlineData(EndorsementMode.Virtual)]
        public void EndorsementSettingsAreApplied(EndorsementMode mode)
        {
            CheckConfiguration config = Config();
            // Both print and virtual endorsement built from the default settings, with text added,
            // connect successfully.
            config.Endorsement = EndorsementSettings.GetDefaultSettings(mode);
            config.Endorsement.EndorsementText = "FOR DEPOSIT ONLY";
            Assert.Equal(mode, config.Endorsement.Mode);

            Initialized(config);
        }

        [Theory]
        [InlineData("resolution", "Config Error: Unknown image resolution: 150")]
        [InlineData("endorsement mode", "encountered unknown endorsement mode: 5")]
        [InlineData("endorsement text", "Scanner driver error -1.")]
        public void InitializeRefusesSettingsTheScannerCannotTake(string setting, string message)
        {
            CheckConfiguration config = Config();
            // Resolution 150 and mode 5 are outside the enums and each fails with its own message.
            // The third case uses virtual mode built with new instead of GetDefaultSettings, with
            // no endorsement text, and fails with driver error -1.
            if (setting == "resolution")
                config.ImageResolution = (ImageResolution)150;
            else
                config.Endorsement = new EndorsementSettings { Mode = setting == "endorsement mode" ? (EndorsementMode)5 : EndorsementMode.Virtual };

            Open(config).TryConnectScanner(true);
            Assert.Equal(message, State(ScannerControllerState.Error).Message);
        }

        [Fact]
        public void JobsWaitForTheScannerToBeConnected()
        {
            Feed("1", Micr);
            ICheckScannerController controller = Open(Config());
            // Scanning before connecting only gives feedback, and Initialize without
            // TryConnectScanner ends in Error. The fed document's files stay in the feeder.
            controller.ScanCheck();
            Feedback("Cannot start scanning unless State == Initialized.");
            controller.Initialize();
            Assert.StartsWith("Attempted scanner initialization.", State(ScannerControllerState.Error).Message);
            Assert.True(File.Exists(Path.Combine(_feeder, "1.micr")));
        }

        [Fact]
        public void ScanCheckRaisesTheCheckWithItsImagesOnDisk()
        {
            byte[] front = Feed("1", Micr);
            ICheckScannerController controller = Initialized(Config());
            Guid key = Guid.NewGuid();

            controller.ScanCheck(key);
            // The scan result event comes before the state returns to Initialized, so the test
            // reads them in that order.
            CheckScanResult result = Next<CheckScannedEventArgs>().CheckScanResult;
            Assert.Equal("Check scan completed", State(ScannerControllerState.Initialized).Message);

            Assert.Equal(key, result.Key);
            Assert.Equal(Micr, result.MICRLine);
            Assert.Equal("111000025", result.MICRInfo.RoutingNumber);
            Assert.Equal("123456789", result.MICRInfo.AccountNumber);
            Assert.Equal("1001", result.MICRInfo.CheckNumber);
            // The fed size "6.0 x 2.8" comes back as "6.05 x 2.85", and this size counts as
            // eligible for ACH truncation.
            Assert.Equal("6.05 x 2.85", result.CheckDimensions);
            Assert.True(result.IsEligibleForACHTruncation);
            // In an empty image folder the first scan is numbered 2, and the disk scan returns
            // only tif front and back.
            Assert.Equal(new[] { "2_CheckFront.tif", "2_CheckBack.tif" }, result.ImageInfos.Select(i => i.ImageName));
            Assert.Equal(front, File.ReadAllBytes(result.ImageInfos[0].ImagePath));
            // The returned path may use backslashes; they are swapped for '/' before GetFullPath
            // so the path compares equal on any platform.
            Assert.Equal(Path.Combine(_images, "2_CheckBack.tif"), Path.GetFullPath(result.ImageInfos[1].ImagePath.Replace('\\', '/')));
            // Images written to disk carry no bytes in ImageData, and the scan removes all of the
            // document's files from the feeder.
            Assert.Null(result.ImageInfos[0].ImageData);
            Assert.Empty(Directory.GetFiles(_feeder));
        }

        [Fact]
        public void ScanToMemoryWithGrayscaleCarriesEveryImagesData()
        {
            Feed("1", Micr);
            byte[] grayFront = File.ReadAllBytes(Path.Combine(_feeder, "1.front.jpg"));
            byte[] back = File.ReadAllBytes(Path.Combine(_feeder, "1.back.tif"));
            CheckConfiguration config = Config();
            // A memory scan with jpg chosen returns four images, jpg front and back then tif front
            // and back, each with its bytes and size filled in.
            config.ImageScanDestination = ScanDestination.Memory;
            config.ImageType = ImageType.Jpg;
            ICheckScannerController controller = Initialized(config);

            controller.ScanCheck();
            CheckScanResult result = Next<CheckScannedEventArgs>().CheckScanResult;
            Assert.Equal(new[] { ImageType.Jpg, ImageType.Jpg, ImageType.Tif, ImageType.Tif }, result.ImageInfos.Select(i => i.ImageType).ToArray());
            Assert.Equal(grayFront, result.ImageInfos[0].ImageData);
            Assert.Equal(back, result.ImageInfos[3].ImageData);
            Assert.Equal(back.Length, result.ImageInfos[3].Size);
        }

        [Fact]
        public void NewImageIdsFollowTheHighestInTheFolder()
        {
            // With 9 and 10 present the next number is 11; a name that does not start with a
            // number, like "archive_", is ignored.
            File.WriteAllText(Path.Combine(_images, "9_CheckFront.tif"), string.Empty);
            File.WriteAllText(Path.Combine(_images, "10_CheckFront.tif"), string.Empty);
            File.WriteAllText(Path.Combine(_images, "archive_CheckFront.tif"), string.Empty);
            Feed("1", Micr);
            Initialized(Config()).ScanCheck();
            Assert.Equal("11_CheckFront.tif", Next<CheckScannedEventArgs>().CheckScanResult.ImageInfos[0].ImageName);
        }

        [Fact]
        public void ScanAllLoadedChecksScansEachDocumentInTurn()
        {
            Feed("a", ":111000025: 123456789< 1001");
            Feed("b", ":111000025: 123456789< 1002", "7.0 x 3.0");
            Feed("c", ":111000025: 123456789< 1003");
            ICheckScannerController controller = Initialized(Config());

            controller.ScanAllLoadedChecks();
            // A batch raises one result per fed document, in feeder order, before the final
            // Initialized state.
            var results = Enumerable.Range(0, 3).Select(i => Next<CheckScannedEventArgs>().CheckScanResult).ToList();
            Assert.Equal("Check scanning completed. Feeder empty.", State(ScannerControllerState.Initialized).Message);

            Assert.Equal(new[] { "1001", "1002", "1003" }, results.Select(r => r.MICRInfo.CheckNumber));
            // The second check's larger size, 7.0 x 3.0, makes it not eligible for ACH truncation.
            Assert.Equal(new[] { true, false, true }, results.Select(r => r.IsEligibleForACHTruncation));
            // No key was passed, yet each check gets its own key, and each writes two images, six
            // files in all.
            Assert.Equal(3, results.Select(r => r.Key).Distinct().Count());
            Assert.Equal(6, Directory.GetFiles(_images).Length);
            Assert.Empty(Directory.GetFiles(_feeder));
        }

        [Fact]
        public void ScanEnvelopeRaisesTheEnvelope()
        {
            byte[] front = Feed("1", null);
            ICheckScannerController controller = Initialized(Config());
            Guid key = Guid.NewGuid();

            controller.ScanEnvelope(key);
            ScanResult result = Next<EnvelopeScannedEventArgs>().EnvelopeScanResult;
            Assert.Equal("Envelope scan completed", State(ScannerControllerState.Initialized).Message);
            Assert.Equal(key, result.Key);
            // An envelope result marks its two images with envelope sides instead of check sides.
            Assert.Equal(new[] { ImageSide.EnvelopeFront, ImageSide.EnvelopeBack }, result.ImageInfos.Select(i => i.Side).ToArray());
            Assert.Equal(front, File.ReadAllBytes(result.ImageInfos[0].ImagePath));
        }

        [Fact]
        public void EmptyFeederScansNothing()
        {
            ICheckScannerController controller = Initialized(Config());
            controller.ScanCheck();
            // A single scan on an empty feeder still completes and returns to Initialized. A batch
            // on an empty feeder goes straight back with a different message and raises no result.
            Feedback("Check feeder empty.");
            Assert.Equal("Check scan completed", State(ScannerControllerState.Initialized).Message);

            controller.ScanAllLoadedChecks();
            Assert.Equal("Cannot start check scanning. Feeder empty.", State(ScannerControllerState.Initialized).Message);
            Assert.DoesNotContain(_events, e => e is CheckScannedEventArgs);
        }

        [Fact]
        public void CancelStopsTheBatchAfterTheCheckInHand()
        {
            Feed("a", Micr);
            Feed("b", Micr);
            ICheckScannerController controller = Initialized(Config());
            // Cancelling while idle is only acknowledged in feedback.
            controller.CancelScan();
            Feedback("Cancel request ignored.");

            // This handler is added after the test's own, so it cancels the batch from inside the
            // first result event.
            controller.CheckScanned += (sender, e) => controller.CancelScan();
            controller.ScanAllLoadedChecks();
            Next<CheckScannedEventArgs>();
            State(ScannerControllerState.CancelScanning);
            State(ScannerControllerState.Initialized);
            // The second document is never scanned: no further result is queued and its MICR file
            // is still in the feeder.
            Assert.DoesNotContain(_events, e => e is CheckScannedEventArgs);
            Assert.True(File.Exists(Path.Combine(_feeder, "b.micr")));
        }

        [Fact]
        public void CancelDuringASingleScanReturnsToInitialized()
        {
            Feed("a", Micr);
            Feed("b", Micr);
            ICheckScannerController controller = Initialized(Config());
            // The handler stays attached, so the single scan is cancelled once its check is
            // raised; Next then skips that result while looking for CancelScanning.
            controller.CheckScanned += (sender, e) => controller.CancelScan();

            controller.ScanCheck();
            State(ScannerControllerState.CancelScanning);
            Assert.Equal("Check scan cancelled", State(ScannerControllerState.Initialized).Message);
            // After a cancelled single scan the controller can start scanning again and raise the
            // second check.
            controller.ScanCheck();
            State(ScannerControllerState.Scanning);
            Next<CheckScannedEventArgs>();
        }

        [Fact]
        public void EjectReturnsToInitialized()
        {
            ICheckScannerController controller = Initialized(Config());
            controller.Eject();
            State(ScannerControllerState.Ejecting);
            State(ScannerControllerState.Initialized);
        }

        [Fact]
        public void DisposeReleasesTheScanner()
        {
            ICheckScannerController controller = Initialized(Config());
            controller.Dispose();
            Assert.Equal("Scanner released", State(ScannerControllerState.Released).Message);
        }

        [Fact]
        public void IsCheckScannerConnectedReportsTheModelFound()
        {
            var controller = (DigiCheckScannerController)Open(Config());
            // Reports the model found as "240" while the feeder variable is set, and false once it
            // is cleared.
            Assert.True(controller.IsCheckScannerConnected(out string model));
            Assert.Equal("240", model);

            Environment.SetEnvironmentVariable("DIGICHECK_FEEDER", null);
            Assert.False(controller.IsCheckScannerConnected(out model));
        }
    }
}
