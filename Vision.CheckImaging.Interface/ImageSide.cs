/*
 * Identifies which face of a check or envelope an image shows.
 */
namespace Vision.CheckImaging.Interface
{
    public enum ImageSide
    {
        CheckFront,
        CheckBack,
        EnvelopeFront,
        EnvelopeBack
    }
}
