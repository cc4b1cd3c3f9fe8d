/*
 * Exercises another scanner controller against a feeder folder named by an environment variable.
 * Unlike the event-collecting tests, these poll controller.State through WaitFor. Feed writes PNG
 * documents, and TiffWidth checks that each side comes back as a TIFF whose width shows which
 * input it came from. The constructor points the variable at a fresh folder, and Dispose restores
 * whatever value was there before, then deletes both folders.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Vision.CheckImaging.Interface;
using Vision.CheckImaging.ScannerController;
using Vision.CheckImaging.ScannerController.MagTek;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MagTekImageSafeCheckScannerController against the mtxmlmcr stand-in (stubs/native/mtxmlmcr), whose
    /// feeder folder MAGTEK_FEEDER names. Images go to a folder named the way the default configuration
    /// names it (temp path, backslash, folder).
    /// </summary>
    [Collection("Scanners")]
    public class MagTekTests : IDisposable
    {
        /// <summary>
        /// Saved so that Dispose can restore the variable rather than simply clear it.
        /// </summary>
        private readonly string _previousFeeder = Environment.GetEnvironmentVariable("MAGTEK_FEEDER");
        private readonly string _feeder = Path.Combine(Path.GetTempPath(), "magtek-feeder-" + Guid.NewGuid().ToString("N"));
        private readonly CheckConfiguration _config = CheckConfiguration.GetDefaultConfiguration();

        public MagTekTests()
        {
            // Appending gives each test its own image folder next to the default one. Dispose
            // deletes it only when it was actually created.
            _config.ImageDirectory += "magtek-images-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(_feeder);
            Environment.SetEnvironmentVariable("MAGTEK_FEEDER", _feeder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MAGTEK_FEEDER", _previousFeeder);
            Directory.Delete(_feeder, true);
            if (Directory.Exists(_config.ImageDirectory))
                Directory.Delete(_config.ImageDirectory, true);
        }

        /// <summary>A document in the feeder: the MICR line (none for an envelope) and PNG front and back
        /// images, 300 and 280 pixels wide.</summary>
        private void Feed(string stem, string micr)
        {
            if (micr != null)
                File.WriteAllText(Path.Combine(_feeder, stem + ".micr"), micr + "\n");
            // Each side gets drawn text so that it is not blank. The front is 300 and the back 280
            // pixels wide, both 120 high.
            foreach (var side in new[] { "front", "back" })
                using (var image = new Bitmap(side == "front" ? 300 : 280, 120))
                using (var graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawString(side, SystemFonts.DefaultFont, Brushes.Black, 10, 10);
                    image.Save(Path.Combine(_feeder, stem + "." + side + ".png"), ImageFormat.Png);
                }
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls every 20 ms for about ten seconds, 500 checks in all. The final Assert
            // re-evaluates the condition, so a timeout fails the test.
            for (var waited = 0; !condition() && waited < 10000; waited += 20)
                System.Threading.Thread.Sleep(20);
            Assert.True(condition());
        }

        private MagTekImageSafeCheckScannerController Initialized()
        {
            var controller = new MagTekImageSafeCheckScannerController(_config);
            controller.TryConnectScanner(true);
            // Waiting for either end state lets an Error fail at the next assert, showing the
            // state, instead of waiting out the full timeout.
            WaitFor(() => controller.State == ScannerControllerState.Initialized || controller.State == ScannerControllerState.Error);
            Assert.Equal(ScannerControllerState.Initialized, controller.State);
            return controller;
        }

        /// <summary>The TIFF written at the path the result gives, and its width.</summary>
        private static int TiffWidth(ImageInfo info)
        {
            using (var stream = File.OpenRead(info.ImagePath))
            using (var image = Image.FromStream(stream))
            {
                // The PNG input comes back as TIFF output.
                Assert.Equal(ImageFormat.Tiff, image.RawFormat);
                return image.Width;
            }
        }

        [Fact]
        public void ConnectFindsTheImageSafeOrThrowsScannerNotFound()
        {
            using (var controller = new MagTekImageSafeCheckScannerController(_config))
            {
                Assert.True(controller.IsCheckScannerConnected(out string name));
                // The name check ignores case through ToLower.
                Assert.Contains("imagesafe", name.ToLower());
            }

            Environment.SetEnvironmentVariable("MAGTEK_FEEDER", null);
            // Without the variable the constructor itself throws.
            Assert.Throws<ScannerNotFoundException>(() => new MagTekImageSafeCheckScannerController(_config));
        }

        [Fact]
        public void TryConnectScannerInitializes()
        {
            // Initialization creates the image directory.
            using (var controller = Initialized())
                Assert.True(Directory.Exists(_config.ImageDirectory));
        }

        [Fact]
        public void InitializeFailsWhenTheScannerCannotBeOpened()
        {
            using (var controller = new MagTekImageSafeCheckScannerController(_config))
            {
                // The variable is cleared after construction succeeds, so only the open step
                // fails. The controller reports Error with a message rather than throwing.
                Environment.SetEnvironmentVariable("MAGTEK_FEEDER", null);
                controller.TryConnectScanner(true);
                WaitFor(() => controller.State == ScannerControllerState.Initialized || controller.State == ScannerControllerState.Error);
                Assert.Equal(ScannerControllerState.Error, controller.State);
                Assert.StartsWith("Unable to open your scanner.", controller.ErrorMessage);
            }
        }

        [Fact]
        public void ScanCheckRaisesTheNormalisedMicrAndWritesBothSides()
        {
            // Document 1 carries an aux on-us field, a '=' inside the account number and an
            // amount. The result keeps the line as read, while MICRInfo drops the '=' and takes
            // the aux on-us as the check number.
            Feed("1", "<1001< :111000025: 12=3456789< ;0000012500;");
            Feed("2", ":222000025: 987654321< 2002");
            var key = Guid.NewGuid();
            CheckScanResult result = null;
            using (var controller = Initialized())
            {
                // Subscribing through ICheckScannerController checks that the event is reachable
                // through the interface.
                ICheckScannerController scanner = controller;
                scanner.CheckScanned += (sender, e) => result = e.CheckScanResult;
                scanner.ScanCheck(key);
                WaitFor(() => result != null);
                // Waiting for Initialized lets the job finish before Dispose runs.
                WaitFor(() => controller.State == ScannerControllerState.Initialized);
            }

            Assert.Equal(key, result.Key);
            Assert.Equal("<1001< :111000025: 12=3456789< ;0000012500;", result.MICRLine);
            Assert.Equal("111000025", result.MICRInfo.RoutingNumber);
            Assert.Equal("123456789", result.MICRInfo.AccountNumber);
            Assert.Equal("1001", result.MICRInfo.CheckNumber);
            Assert.Equal(ImageSide.CheckFront, result.ImageInfos[0].Side);
            Assert.Equal(ImageSide.CheckBack, result.ImageInfos[1].Side);
            Assert.Equal(300, TiffWidth(result.ImageInfos[0]));
            Assert.Equal(280, TiffWidth(result.ImageInfos[1]));
            // Only the second document's files remain.
            Assert.Equal(new[] { "2.back.png", "2.front.png", "2.micr" }, Directory.GetFiles(_feeder).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void ScanEnvelopeRaisesEnvelopeScanned()
        {
            Feed("1", null);
            var key = Guid.NewGuid();
            ScanResult result = null;
            using (var controller = Initialized())
            {
                controller.EnvelopeScanned += (sender, e) => result = e.EnvelopeScanResult;
                controller.ScanEnvelope(key);
                WaitFor(() => result != null);
            }

            Assert.Equal(key, result.Key);
            Assert.Equal(ImageSide.EnvelopeFront, result.ImageInfos[0].Side);
            Assert.Equal(ImageSide.EnvelopeBack, result.ImageInfos[1].Side);
            Assert.Equal(300, TiffWidth(result.ImageInfos[0]));
            Assert.Equal(280, TiffWidth(result.ImageInfos[1]));
        }

        [Fact]
        public void DisposeReleasesTheScanner()
        {
            var controller = Initialized();
            controller.Dispose();
            // The Released state may come after Dispose returns, so it is polled.
            WaitFor(() => controller.State == ScannerControllerState.Released);
        }
    }
}
