/*
 * Wraps a plain scan result, without MICR fields, for envelope-scanned event handlers.
 */
using System;

namespace Vision.CheckImaging.Interface
{
    public class EnvelopeScannedEventArgs : EventArgs
    {
        public ScanResult EnvelopeScanResult { get; set; }
    }
}
