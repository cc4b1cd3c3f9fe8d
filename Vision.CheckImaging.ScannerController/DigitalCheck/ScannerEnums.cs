namespace Vision.CheckImaging.ScannerController.DigitalCheck
{
    /// <summary>
    /// Constants for the scanner model numbers.
    /// </summary>
    public enum DetectedModelNumber
    {
        /// <summary>
        /// Zero is the default for an unset field, so an uninitialized value reads as no device
        /// rather than a model. Named models use their model number as the value, for example TS240
        /// = 240.
        /// </summary>
        NoDeviceDetected = 0,
        Unknown = 1,

        /// <summary>
        /// The Digital Check CX30.
        /// </summary>
        CX30 = 30,

        /// <summary>
        /// The Digital Check TS220.
        /// </summary>
        TS220 = 220,

        /// <summary>
        /// The Digital Check TS230.
        /// </summary>
        TS230 = 230,

        /// <summary>
        /// The Digital Check TS240.
        /// </summary>
        TS240 = 240,

        /// <summary>
        /// The Digital Check SB500.
        /// </summary>
        SB500 = 500,

        /// <summary>
        /// The Digital Check SB600.
        /// </summary>
        SB600 = 600,

        /// <summary>
        /// The Digital Check BX7200.
        /// </summary>
        BX7200 = 7200
    }

    public enum EndorsementFont
    {
        Arial = 0,
        Courier = 1
    }

    public enum EndorsementLocation
    {
        Disabled = 0,
        Front = 1,
        Back = 2,
        /// <summary>
        /// The value 3 equals Front | Back numerically, but the enum is not marked as flags.
        /// </summary>
        FrontAndBack = 3
    }

    public enum EndorsementMode
    {
        Print = 0,
        Virtual = 1
    }

    public enum EndorsementRotation
    {
        None = 0,
        /// <summary>
        /// Each value counts quarter turns: degrees = value × 90, so Degrees_270 is 3.
        /// </summary>
        Degrees_90 = 1,
        Degrees_180 = 2,
        Degrees_270 = 3
    }
}
