/*
 * Where scanned images are placed, with Disk as zero and Memory as one.
 */
using System;

namespace Vision.CheckImaging.Interface
{
    [Flags]
    public enum ScanDestination
    {
        Disk = 0,
        Memory = 1
    }
}
