/*
 * An exception holding only a message, which DetectScannerModel catches to try the next scanner
 * model.
 */
using System;

namespace Vision.CheckImaging.ScannerController
{
    public class ScannerNotFoundException : Exception
    {
        public ScannerNotFoundException(string errorMessage)
            : base(errorMessage)
        {
        }
    }
}
