/*
 * Delegate signature for handlers notified when an envelope has been scanned.
 */
namespace Vision.CheckImaging.Interface
{
    public delegate void EnvelopeScannedEventHandler(object sender, EnvelopeScannedEventArgs e);
}
