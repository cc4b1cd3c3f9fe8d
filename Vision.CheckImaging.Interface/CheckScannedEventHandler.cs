/*
 * Delegate signature for handlers notified when a check has been scanned.
 */
namespace Vision.CheckImaging.Interface
{
    public delegate void CheckScannedEventHandler(object sender, CheckScannedEventArgs e);
}
