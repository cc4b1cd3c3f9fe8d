/*
 * Contract for a disposable scanner controller. Callers observe state changes, feedback, and
 * finished check or envelope scans through events. They drive the device through connect,
 * initialize, scan, cancel, eject and release calls, and a capability query tells whether envelope
 * scanning is available.
 */
using System;

namespace Vision.CheckImaging.Interface
{
    public interface ICheckScannerController : IDisposable
    {
        event StateChangedEventHander StateChanged;
        event CheckFeedbackEventHandler Feedback;
        event CheckScannedEventHandler CheckScanned;
        event EnvelopeScannedEventHandler EnvelopeScanned;
        ScannerControllerState State { get; }
        void TryConnectScanner(bool initializeIfDetected);
        void Initialize();
        void ScanCheck(Guid? key = null);
        void ScanAllLoadedChecks();
        bool IsEnvelopeCapable();
        void ScanEnvelope(Guid? key = null);
        void CancelScan();
        void Eject();
        void Release();
    }
}
