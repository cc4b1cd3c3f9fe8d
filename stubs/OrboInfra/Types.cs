// Stand-in for the recognition engine's client library (OrboInfra.Types): the enums and constant
// sets that VelsaZa passes to the engine, with the members VelsaZa uses. Field bits: the default
// profile asks for 1019 (every field but the amount bit 4) and disables 1010 (all but CAR and MICR).
namespace OrboInfra.Types
{
    /// <summary>Field bits of an IQA profile and of a result.</summary>
    [System.Flags]
    public enum e_IQAField
    {
        RAW_CAR = 1,
        RAW_LAR = 2,
        RAW_MICR = 8,
        QUALITY = 16,
        RAW_PAYER = 32,
        RAW_PAYEE = 64,
        RAW_SIGNATURE = 128,
        GRAB_DATE = 256,
        GRAB_ENDORSEMENT = 512,

        IQA_FIELD_CAR = RAW_CAR,
        IQA_FIELD_LAR = RAW_LAR,
        IQA_FIELD_AMOUNT = 4,
        IQA_FIELD_MICR = RAW_MICR,
        IQA_FIELD_DOCUMENT = QUALITY,
        IQA_FIELD_PAYER = RAW_PAYER,
        IQA_FIELD_PAYEE = RAW_PAYEE,
        IQA_FIELD_SIGNATURE = RAW_SIGNATURE,
        IQA_FIELD_DATE = GRAB_DATE,
    }

    /// <summary>Processing mode of a profile or a detector; 0 is off.</summary>
    public enum e_IQAMode
    {
        IQA_MODE_ON = 1,
        MODE_ASYNC = 2,
    }

    public enum e_IQAPerformanceMode
    {
        PPM_DEFAULT = 0,
    }

    public enum e_IQADetectionMode
    {
    }

    public enum RunMode
    {
    }

    public enum AppType
    {
    }

    /// <summary>Detector types; the bits that VelsaZa.getIQADetectorName names.</summary>
    public static class e_IQAType
    {
        public const int TOO_DARK = 0x2;
        public const int TOO_BRIGHT = 0x4;
        public const int PIGGY_BACK = 0x8;
        public const int MIN_SIZE = 0x10;
        public const int MAX_SIZE = 0x20;
        public const int SKEW = 0x40;
        public const int LONG_STREAKS = 0x80;
        public const int UPSIDE_DOWN = 0x100;
        public const int DOGS_EAR = 0x200;
        public const int TORN_EDGES = 0x800;
        public const int FRAMING_ERROR = 0x1000;
        public const int EXCESSIVE_SPOT = 0x2000;
        public const int FRONT_REAR = 0x4000;
        public const int CARBON_STRIP = 0x8000;
        public const int MIN_COMPRESSED_SIZE = 0x10000;
        public const int MAX_COMPRESSED_SIZE = 0x20000;
        public const int BACKSIDE_TOO_DARK = 0x40000;
        public const int BACKSIDE_TOO_BRIGHT = 0x80000;
        public const int BACKSIDE_LONG_STREAKS = 0x100000;
        public const int BACKSIDE_EXCESSIVE_SPOT = 0x200000;
    }

    /// <summary>Bits of s_aiqa_filter.filter_mask.</summary>
    public static class e_IQAFilter
    {
        public const int AUTO_ON = 1;
        public const int AUTO_OFF = 2;
        public const int USE_MIN_AMT = 4;
    }

    /// <summary>Bits of AiqaDocConfig.flags (VelsaZa itself also sets 16, 64 and 4096).</summary>
    public static class e_IQAFlags
    {
        public const int CFL = 1;
        public const int UNIQUE_MISC_FIELDS = 2;
        public const int IQA_UNI_FIELD = 4;
        public const int MISC_LINE_INFO = 8;
        public const int QA_EMPHASIS = 32;
    }
}
