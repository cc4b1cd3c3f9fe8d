/*
 * Scan resolutions whose numeric values equal their dots per inch.
 */
namespace Vision.CheckImaging.Interface
{
    public enum ImageResolution
    {
        dpi200 = 200,
        dpi300 = 300
    }
}
