/*
 * Wraps a check scan result, with its MICR data, for check-scanned event handlers.
 */
using System;

namespace Vision.CheckImaging.Interface
{
    public class CheckScannedEventArgs : EventArgs
    {
        public CheckScanResult CheckScanResult { get; set; }
    }
}
