/*
 * The color modes in which a scan can be captured.
 */
namespace Vision.CheckImaging.Interface
{
    public enum ImageColor
    {
        GreyScale,
        Color,
        BlackAndWhite
    }
}
