/*
 * The contrast levels available for scanning: light, medium and dark.
 */
namespace Vision.CheckImaging.Interface
{
    public enum ImageContrast
    {
        Light,
        Medium,
        Dark
    }
}
