/*
 * Builds a CheckScanResult holding only a MICR line and the two image paths, recognises it with
 * OrboScan over a started VelsaZa bridge, and prints the fields of the IxvivikResult. Because
 * Execute raises its events synchronously, the result is captured before Execute returns, and the
 * bridge is shut down before anything is printed. Exit codes are 2 for missing arguments, 1 when
 * no result arrived and 0 otherwise.
 */
using System;
using OrboMain;
using Vision.CheckImaging.Interface;
using Vision.CheckImaging.Ixvivik;

namespace Examples
{
    /// <summary>
    /// ixvivik FRONT REAR MICR: a scanned check (its MICR line and image files) is recognised
    /// through OrboScan and VelsaZa (with the config.txt beside VelsaZa.dll) and its IxvivikResult
    /// printed.
    /// </summary>
    public static class IxvivikExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: ixvivik <front image> <rear image> \"<MICR line>\"");
                return 2;
            }
            var check = new CheckScanResult { MICRLine = args[2] };
            // Only ImagePath is set on the images, so OrboScan reads them from disk when ImageData
            // is null.
            check.ImageInfos.Add(new ImageInfo { Side = ImageSide.CheckFront, ImagePath = args[0] });
            check.ImageInfos.Add(new ImageInfo { Side = ImageSide.CheckBack, ImagePath = args[1] });
            IxvivikResult result = null;
            VelsaZa bridge = new VelsaZa();
            try
            {
                // Startup sits inside the try so OrboShutdown runs even if startup throws.
                bridge.OrboStartup(eEnvironment.eCentralized);
                var scan = new OrboScan(bridge);
                scan.Feedback += (sender, e) => Console.WriteLine(e.Message);
                // The result stays null when Execute fails, since failures are reported through
                // Feedback only.
                scan.ExecutionComplete += (sender, e) => result = e.Result;
                scan.Execute(check);
            }
            finally
            {
                bridge.OrboShutdown();
            }
            // A null result means recognition failed, and its message was already printed by the
            // Feedback handler.
            if (result == null)
            {
                return 1;
            }
            Console.WriteLine("DocId:    " + result.DocId);
            Console.WriteLine("Status:   " + result.Status + (result.Status == OrboScanResultStatus.Error ? " " + result.ErrorCode + " " + result.ErrorMessage : string.Empty));
            Console.WriteLine("DocType:  " + result.DocType);
            if (result.Micr != null)
                Console.WriteLine("MICR:     " + result.Micr.RawValue + " (confidence " + result.Micr.Confidence + ", accepted " + result.Micr.Accecpted + ")");
            if (result.Amount != null)
                Console.WriteLine("Amount:   " + result.Amount.Amount + " (confidence " + result.Amount.Confidence + ", accepted " + result.Amount.Accepted + ")");
            if (result.Date != null)
                Console.WriteLine("Date:     " + result.Date.Value);
            QualityTestInfo quality = result.ImageAnalysis.Quality;
            UsabilityTestInfo usability = result.ImageAnalysis.Usability;
            Console.WriteLine("Image analysis: " + (result.ImageAnalysis.Enabled ? "on" : "off"));
            // Each flag printed is true when that test did not pass.
            Console.WriteLine("  quality failed:   too dark " + quality.FrontTooDark + ", too light " + quality.FrontTooLight + ", min size " + quality.MinSize + ", max size " + quality.MaxSize);
            Console.WriteLine("  usability failed: MICR line " + usability.MICRLine + ", courtesy amount " + usability.CourtesyAmount + ", signature " + usability.Signature);
            return 0;
        }
    }
}
