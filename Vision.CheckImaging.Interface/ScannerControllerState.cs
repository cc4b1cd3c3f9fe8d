/*
 * States a scanner controller can report, from no device through initialization, scanning,
 * ejecting and cleaning to release or error.
 */
namespace Vision.CheckImaging.Interface
{
    public enum ScannerControllerState
    {
        NoDeviceDetected,
        PendingInitialization,
        Initialized,
        Scanning,
        CancelScanning,
        Ejecting,
        Cleaning,
        Released,
        Error
    }
}
