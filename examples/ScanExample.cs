/*
 * Gets a scanner controller, either by constructing the MagTek one or through
 * BaseCheckScannerController.DetectScannerModel. It then drives the controller through two phases
 * by watching its StateChanged events. First it connects and waits for Initialized or Error. Then
 * it scans every loaded check and waits for Scanning followed by Initialized or Error. The handler
 * pushes each state into a BlockingCollection that WaitFor drains, so the main thread blocks until
 * a wanted state arrives. Checks are printed as CheckScanned fires, and the exit code is 0 only
 * when both phases end in Initialized.
 */
using System;
using System.Collections.Concurrent;
using Vision.CheckImaging.Interface;
using Vision.CheckImaging.ScannerController;
using Vision.CheckImaging.ScannerController.MagTek;

namespace Examples
{
    /// <summary>
    /// scan [magtek]: finds the check scanner (DetectScannerModel; with "magtek", the MagTek
    /// controller, which detection doesn't try), initializes it with the default configuration,
    /// scans every check its feeder holds and prints each result.
    /// </summary>
    public static class ScanExample
    {
        public static int Run(string[] args)
        {
            CheckConfiguration config = CheckConfiguration.GetDefaultConfiguration();
            ICheckScannerController scanner;
            if (args.Length > 0 && args[0] == "magtek")
            {
                try
                {
                    scanner = new MagTekImageSafeCheckScannerController(config);
                }
                catch (ScannerNotFoundException ex)
                {
                    Console.WriteLine("No scanner: " + ex.Message);
                    return 1;
                }
            }
            else
            {
                var detector = new BaseCheckScannerController();
                detector.Feedback += (sender, e) => Console.WriteLine(e.Message);
                detector.StateChanged += (sender, e) => Console.WriteLine($"[{e.State}] {e.Message}");
                // DetectScannerModel hands back the controller through scanner, which is null when
                // no scanner was found.
                Console.WriteLine("Detected: " + detector.DetectScannerModel(config, out scanner));
                if (scanner == null)
                    return 1;
            }

            var states = new BlockingCollection<ScannerControllerState>();
            // Subscribed before TryConnectScanner so no early state change is lost.
            scanner.StateChanged += (sender, e) => { Console.WriteLine($"[{e.State}] {e.Message}"); states.Add(e.State); };
            scanner.Feedback += (sender, e) => Console.WriteLine(e.Message);
            scanner.CheckScanned += (sender, e) => Print(e.CheckScanResult);
            scanner.TryConnectScanner(true);
            bool scanned = WaitFor(states, ScannerControllerState.Initialized, ScannerControllerState.Error) == ScannerControllerState.Initialized;
            if (scanned)
            {
                scanner.ScanAllLoadedChecks();
                // The && means the final wait runs only after Scanning was seen. States Scanning
                // then Initialized give true, while Error at either wait, or a timeout, gives
                // false.
                scanned = WaitFor(states, ScannerControllerState.Scanning) == ScannerControllerState.Scanning
                    && WaitFor(states, ScannerControllerState.Initialized, ScannerControllerState.Error) == ScannerControllerState.Initialized;
            }
            scanner.Dispose();
            return scanned ? 0 : 1;
        }

        /// <summary>
        /// The first of the wanted states to be reached, or null after a minute without one.
        /// </summary>
        private static ScannerControllerState? WaitFor(BlockingCollection<ScannerControllerState> states, params ScannerControllerState[] wanted)
        {
            // The 60-second timeout applies to each TryTake, so every unwanted state that arrives
            // restarts the minute. States not in wanted are discarded.
            while (states.TryTake(out ScannerControllerState state, 60000))
            {
                if (Array.IndexOf(wanted, state) >= 0)
                    return state;
            }
            return null;
        }

        private static void Print(CheckScanResult result)
        {
            Console.WriteLine("Check " + result.Key);
            Console.WriteLine("  MICR line:   " + result.MICRLine);
            // Routing, account and check number are printed only for a non-blank MICR line.
            if (!string.IsNullOrWhiteSpace(result.MICRLine))
            {
                Console.WriteLine("  Routing:     " + result.MICRInfo.RoutingNumber);
                Console.WriteLine("  Account:     " + result.MICRInfo.AccountNumber);
                Console.WriteLine("  Check no.:   " + result.MICRInfo.CheckNumber);
            }
            Console.WriteLine("  Dimensions:  " + result.CheckDimensions);
            Console.WriteLine("  Eligible for ACH truncation: " + result.IsEligibleForACHTruncation);
            foreach (ImageInfo image in result.ImageInfos)
                Console.WriteLine($"  {image.Side} {image.ImageType} ({image.Size} bytes): {image.ImagePath}");
        }
    }
}
