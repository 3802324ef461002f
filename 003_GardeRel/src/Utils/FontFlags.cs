using System;

namespace GardeRel.Utils
{
    /// <summary>
    /// Describes the font direction.
    /// </summary>
    [Flags]
    public enum FontDirection
    {
        /// <summary>
        /// Text is read from left to right at a normal angle.
        /// </summary>
        Normal = 0x00,

        /// <summary>
        /// Text is read vertically from top to bottom.
        /// </summary>
        Vertical = 0x01
    }

    /// <summary>
    /// Describes font types available.
    /// </summary>
    public enum FontType
    {
        /// <summary>
        /// This font is a bitmap-based font.
        /// </summary>
        Raster = 0x00,

        /// <summary>
        /// This font is a scalable TrueType font.
        /// </summary>
        TrueType = 0x01,

        /// <summary>
        /// This font is a scalable OpenType font.
        /// </summary>
        OpenType = 0x02
    }
}
