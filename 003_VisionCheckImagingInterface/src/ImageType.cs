using System;

namespace Vision.CheckImaging.Interface
{
    /// <summary>
    /// Tif is 0 and Jpg is 1.
    /// </summary>
    [Flags]
    public enum ImageType
    {
        Tif,
        Jpg
    }
}
