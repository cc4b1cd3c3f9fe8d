using System;

namespace Vision.CheckImaging.ScannerController.DigitalCheck
{
    /// <summary>
    /// Container for the settings for the image endorsement.
    /// </summary>
    public class EndorsementSettings
    {
        /// <summary>
        /// Gets or sets the endorsement mode.
        /// </summary>
        /// <value>The endorsement mode.</value>
        public EndorsementMode Mode { get; set; }

        /// <summary>
        /// Gets the endorsement text to write.
        /// </summary>
        /// <value>The endorsement text.</value>
        public string EndorsementText { get; set; }

        /// <summary>
        /// Gets the endorsement location.
        /// </summary>
        /// <value>The location.</value>
        public EndorsementLocation Location { get; set; }

        public int TextHeight { get; set; }
        public int OffsetLeft { get; set; }
        public int OffsetTop { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public EndorsementRotation Rotation { get; set; }
        /// <summary>
        /// Colour channels, all 0 in both defaults.
        /// </summary>
        public int Red { get; set; }
        public int GreenOrGrey { get; set; }
        public int Blue { get; set; }
        public EndorsementFont Font { get; set; }

        public EndorsementSettings()
        {
        }

        /// <summary>
        /// Returns a new instance on every call, so a caller can change the result without touching
        /// later defaults. EndorsementText always starts empty and must be set by the caller.
        /// </summary>
        public static EndorsementSettings GetDefaultSettings(EndorsementMode mode)
        {
            EndorsementSettings p;
            if (mode == EndorsementMode.Virtual)
            {
                // Virtual stamps onto the image: 30-high text turned 90 degrees, with a negative
                // left offset of -185 and a top offset of 40.
                p = new EndorsementSettings
                {
                    Mode = mode,
                    EndorsementText = string.Empty,
                    Location = EndorsementLocation.Back,
                    TextHeight = 30,
                    OffsetLeft = -185,
                    OffsetTop = 40,
                    Bold = true,
                    Italic = false,
                    Rotation = EndorsementRotation.Degrees_90,
                    Red = 0,
                    GreenOrGrey = 0,
                    Blue = 0,
                    Font = EndorsementFont.Courier
                };
            }
            else if (mode == EndorsementMode.Print)
            {
                // Print prints on the paper: 17-high unrotated text at offset 0,1. Both modes
                // share the back side, bold Courier and colour 0,0,0.
                p = new EndorsementSettings
                {
                    Mode = mode,
                    EndorsementText = string.Empty,
                    Location = EndorsementLocation.Back,
                    TextHeight = 17,
                    OffsetLeft = 0,
                    OffsetTop = 1,
                    Bold = true,
                    Italic = false,
                    Rotation = EndorsementRotation.None,
                    Red = 0,
                    GreenOrGrey = 0,
                    Blue = 0,
                    Font = EndorsementFont.Courier
                };
            }
            else
            {
                // Any mode other than Virtual or Print, including an undefined value cast to
                // EndorsementMode, ends here, so there is never a default for it.
                throw new ArgumentException($"Encountered unknown EndorsementMode: {mode}");
            }
            return p;
        }
    }
}
