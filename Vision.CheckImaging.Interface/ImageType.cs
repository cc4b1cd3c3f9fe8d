using System;

namespace Vision.CheckImaging.Interface
{
    /// <summary>
    /// Tif is 0, Jpg is 1 and Bmp is 2.
    /// </summary>
    [Flags]
    public enum ImageType
    {
        Tif,
        Jpg,
        Bmp
    }
}
