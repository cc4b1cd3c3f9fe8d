/*
 * Numbers the check scanner models the code distinguishes, with zero meaning no device detected.
 */
namespace Vision.CheckImaging.Interface
{
    public enum CheckScannerType
    {
        NoDeviceDetected = 0,
        DigiCheckTS240 = 1,
        EpsonTMS1000 = 2,
        MagTekImageSafe = 3
    }
}
