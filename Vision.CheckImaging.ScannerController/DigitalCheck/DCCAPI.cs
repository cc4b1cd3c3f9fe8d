using System.Runtime.InteropServices;
using System.Text;

namespace Vision.CheckImaging.ScannerController.DigitalCheck
{
    /// <summary>
    /// Calls into the DigitalCheck scanner driver library. Image buffers are addressed by int, so the
    /// driver must hand out buffers below 2 GiB.
    /// </summary>
    public static class DCCAPI
    {
        private const string DriverLibrary = "checkscan";

        public const int BPARAM_FRONTTHRESHOLD = 120;
        public const int BPARAM_REARTHRESHOLD = 127;
        public const int BPARAM_PRINTER = 140;

        /// <summary>
        /// Filled by DCCScan for each document. DocSizeInTenths holds the width in tenths of an inch
        /// in the high byte and the height in the low byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct typDocStatus
        {
            public int MICRQualityStatus;
            public int DocSizeInTenths;

            public static typDocStatus CreateInstance()
            {
                return new typDocStatus();
            }
        }

        [DllImport(DriverLibrary)]
        public static extern int BUICSetParamString(int param, string value);

        [DllImport(DriverLibrary)]
        public static extern int BUICInit();

        [DllImport(DriverLibrary)]
        public static extern int BUICSetParam(int param, int value);

        [DllImport(DriverLibrary)]
        public static extern int BUICStatus();

        [DllImport(DriverLibrary)]
        public static extern int BUICClearDocument();

        [DllImport(DriverLibrary)]
        public static extern int BUICEjectDocument();

        [DllImport(DriverLibrary)]
        public static extern int BUICExit();

        [DllImport(DriverLibrary)]
        public static extern int IsDCCUSBScannerAvailable(int vendorId, int productId);

        [DllImport(DriverLibrary)]
        public static extern int MemoryGet(ref int handle, ref int pointer);

        [DllImport(DriverLibrary)]
        public static extern int MemoryRelease(int handle);

        [DllImport(DriverLibrary)]
        public static extern int DCCGetSinglePageSize(int pointer);

        /// <summary>
        /// Each destination is "MD:" and a buffer address from MemoryGet.
        /// </summary>
        [DllImport(DriverLibrary)]
        public static extern int DCCScan(string tifFront, string tifBack, string jpgFront, string jpgBack,
            StringBuilder micrLine, ref int anyErrors, ref int nextDocCountDown, ref typDocStatus docStatus);

        [DllImport(DriverLibrary)]
        public static extern int DCCScanGetOCRMicr(StringBuilder ocrMicrLine, StringBuilder ocrMicrLineConfidence);

        [DllImport(DriverLibrary)]
        public static extern int DCCScanVirtualEndorsement(string text, int enable, int location, int reserved,
            int textSize, int textHeight, int offsetLeft, int offsetTop, int bold, int italic, int rotation,
            int rotationStart, int red, int greenOrGrey, int blue, string font);

        [DllImport(DriverLibrary)]
        public static extern int DCCBatchPrintBMP(string text, int scale, int reserved1, int reserved2, int reserved3,
            int textHeight, int offsetLeft, int offsetTop, int bold, int italic, string font);

        /// <summary>
        /// Negative results are driver errors; anything else has no message.
        /// </summary>
        public static string ResolveErrorMessage(int result)
        {
            return result < 0 ? $"Scanner driver error {result}." : string.Empty;
        }
    }
}
