/*
 * Shared colour values: two blues, one colour for each message level, and semi-transparent
 * overlays for selection and highlighting.
 */
using System.Drawing;

namespace GALLAREN.Utils
{
    public static class TorteFen
    {
        public static Color Blue = Color.FromArgb(0xff, 0x29, 0x57, 0x9f);
        public static Color LightBlue = Color.FromArgb(0xFF, 0x42, 0x88, 0xC8);

        public static Color SuccessGreen = Color.FromArgb(0xff, 0x0e, 0x8a, 0x00);

        /// <summary>
        /// InfoBlue has the same ARGB value as LightBlue.
        /// </summary>
        public static Color InfoBlue = Color.FromArgb(0xff, 0x42, 0x88, 0xc8);
        public static Color WarningYellow = Color.FromArgb(0xff, 0xff, 0x96, 0x00);
        public static Color ErrorRed = Color.FromArgb(0xff, 0xeb, 0x00, 0x1f);

        /// <summary>
        /// An alpha of 100 out of 255 lets the content underneath show through.
        /// </summary>
        public static Color Select = Color.FromArgb(100, 0, 0, 0);
        public static Color Highlight = Color.FromArgb(100, 255, 255, 255);
        public static Color HighlightOnWhite = Color.FromArgb(100, 200, 200, 200);

    }
}
