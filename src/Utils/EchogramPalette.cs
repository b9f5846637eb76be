/*
 * Builds the 256-entry colour table and the overlay colours used to draw echograms for a chosen
 * palette. The first InitPalette call also subscribes to ProgramSettings.EchogramPaletteChanged,
 * so later preference changes rebuild the same shared static fields in place.
 */
using System;
using System.Drawing;

namespace GALLAREN.Utils
{
    public static class EchogramPalette
    {
        private static bool _initialised = false;

        public enum PaletteID
        {
            SEPIA = 0,
            SEPIA_INV = 1,
            GRAY_SCALE = 2
        }

        /// <summary>
        /// The names are listed in a different order from the PaletteID numbers: "Gray Scale" comes
        /// first here, while GRAY_SCALE is 2.
        /// </summary>
        public static string[] PaletteNames = {"Gray Scale", "Sepia", "Sepia Inverted" };


        /// <summary>
        /// Indexed by sample value 0 to 255; the array is readonly, but its entries are overwritten
        /// on each palette change.
        /// </summary>
        public static readonly Color[] Colors = new Color[256];
        public static Color TextColor, GridColor;
        public static Color TrackAColor, TrackBColor, TrackCColor;

        public static void InitPalette(PaletteID paletteID) 
        {
            if (!_initialised) 
            {
                _initialised = true;
                // The flag keeps this to a single subscription, so repeated calls do not add
                // duplicate handlers.
                ProgramSettings.EchogramPaletteChanged += (id) => InitPalette(id);
            }

            switch (paletteID) 
            {
                case PaletteID.GRAY_SCALE:
                    for (int i = 0; i < 256; i++)
                    {
                        // The grey ramp is reversed: sample 0 is white and 255 is black.
                        Colors[255 - i] = Color.FromArgb(255, i, i, i);
                    }
                    TextColor = Color.Black;
                    GridColor = Color.LightGreen;
                    TrackAColor = Color.Blue;
                    TrackBColor = Color.Red;
                    TrackCColor = Color.Black;
                    break;

                case PaletteID.SEPIA_INV:
                    for (int i = 0; i < 256; i++)
                    {
                        // Red is 16 * sqrt(i), green is i, and blue is i^4 / 255^3. For example, i
                        // = 128 gives red 181, green 128 and blue 16, so low samples are dark and
                        // high samples are bright.
                        Colors[i] = Color.FromArgb(255, (byte)(16 * Math.Sqrt(i)), (byte)i, (byte)((double)i * i * i * i / (255 * 255) / 255));
                    }
                    TextColor = Color.White;
                    GridColor = Color.Red;
                    TrackAColor = Color.LightGreen;
                    TrackBColor = Color.Blue;
                    TrackCColor = Color.Wheat;
                    break;

                case PaletteID.SEPIA:
                default:
                    for (int i = 0; i < 256; i++)
                    {
                        // The same curve as SEPIA_INV stored in reverse, so sample 0 is the
                        // brightest; unknown IDs also fall through to this case.
                        Colors[255 - i] = Color.FromArgb(255, (byte)(16 * Math.Sqrt(i)), (byte)i, (byte)((double)i * i * i * i / (255 * 255) / 255));
                    }
                    TextColor = Color.Black;
                    GridColor = Color.LightGreen;
                    TrackAColor = Color.Blue;
                    TrackBColor = Color.Red;
                    TrackCColor = Color.Black;
                    break;
            }
        }
    }
}
