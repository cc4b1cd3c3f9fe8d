/*
 * Kinds of scan batch: zero for none, then check and envelope.
 */
namespace Vision.CheckImaging.Interface
{
    public enum ScannerBatchTypeCode
    {
        None = 0,
        Check = 1,
        Envelope = 2
    }
}
