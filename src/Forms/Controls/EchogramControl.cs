/*
 * Draws an echogram: a history of pings, one per pixel column, each coloured by sample strength,
 * overlaid with a distance scale, dashed red lines wherever consecutive pings are not continuous,
 * and a depth track. Samples and headers arrive as ring buffers with a tail index. Each draw
 * unwraps them so that the entry at the tail appears at the left edge. DrawToBuffer clears the
 * off-screen buffer, paints the image, scale, break lines and depth track in that order, and then
 * invalidates so that OnPaint copies the buffer to the screen. The buffer is reallocated on
 * construction and on each resize.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GALLAREN.Communication;
using GALLAREN.Utils;

namespace GALLAREN.Forms.Controls
{
    public class EchogramControl : UserControl
    {
        private readonly App _app;

        private readonly BufferedGraphicsContext _context;

        private BufferedGraphics? _grafix;

        /// <summary>
        /// Candidate grid steps, largest first, in metres or feet according to the distance unit.
        /// DrawScaleToBuffer picks the first one that gives enough grid lines.
        /// </summary>
        private readonly double[] SCALE_STEPS = { 25, 10, 5, 2, 1, 0.5, 0.2 };

        private IContainer components = null!;

        public EchogramControl(App app)
        {
            _app = app;

            InitializeComponent();

            DoubleBuffered = true;
            _context = BufferedGraphicsManager.Current;
            InitGrafix();

            Resize += OnResize;
        }

        private void InitGrafix()
        {
            // Keeps the context's maximum just above the control size so the requested buffer fits
            // within it.
            _context.MaximumBuffer = new Size(Width + 1, Height + 1);
            // The new buffer is allocated before the old one is disposed, so a failed allocation
            // leaves the previous buffer in use. The window graphics is only needed to allocate.
            BufferedGraphics grafix;
            using (Graphics window = CreateGraphics())
            {
                grafix = _context.Allocate(window, new Rectangle(0, 0, Width, Height));
            }
            _grafix?.Dispose();
            _grafix = grafix;
            _grafix.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            _grafix.Graphics.Clear(EchogramPalette.Colors[0]);

            Refresh();
        }

        private void OnResize(object? sender, EventArgs e)
        {
            try
            {
                InitGrafix();
            }
            catch (Exception ex)
            {
                // Failures are only logged, so a resize never throws out of the event handler.
                Debug.WriteLine($"Echogram control resize exception: {ex}");
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            _grafix?.Render(e.Graphics);
        }

        public void DrawToBuffer(EchogramHeader header, EchogramHeader[] headersSrc, int headersTail,
            byte[] echosSrc, int echosTail, int echoLen)
        {
            try
            {
                if (_grafix is not null)
                {
                    // Each draw starts from a cleared buffer. An exception is only logged and can
                    // leave the buffer part drawn.
                    _grafix.Graphics.Clear(EchogramPalette.Colors[0]);

                    DrawEchogramToBuffer(echosSrc, echosTail, echoLen);
                    DrawScaleToBuffer(header);
                    DrawBreakLineToBuffer(headersSrc, headersTail);
                    // The order matters. The image leaves a rotated transform and the scale resets
                    // it, so the break lines and depth track, which do not reset it themselves,
                    // draw in plain pixel coordinates.
                    DrawDepthTrackToBuffer(headersSrc, headersTail);

                    Invalidate();
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Draw to echogram control buffer exception: {e}");
            }
        }

        private void DrawEchogramToBuffer(byte[] echosSrc, int echosTail, int echoLen)
        {
            // Bitmap rows are pings and columns are samples, so there is one row for each control
            // column.
            int height = Width;
            int width = echoLen;
            var tmpBmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            var rect = new Rectangle(0, 0, width, height);
            BitmapData bmpData = tmpBmp.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            IntPtr ptr = bmpData.Scan0;
            // Unwraps the ring buffer: bytes from the tail to the end go first, then bytes from
            // index 0 up to the tail. For example, length 1000 and tail 300 copy 700 bytes and
            // then 300. The whole source is written into the bitmap, so it is expected to hold
            // Width pings of echoLen bytes.
            int tmpCount = echosSrc.Length - echosTail;
            Marshal.Copy(echosSrc, echosTail, ptr, tmpCount);

            ptr = IntPtr.Add(ptr, tmpCount);
            // Length minus the first count, which equals the tail index.
            tmpCount = echosSrc.Length - tmpCount;
            Marshal.Copy(echosSrc, 0, ptr, tmpCount);

            tmpBmp.UnlockBits(bmpData);
            ColorPalette bmpPalette = tmpBmp.Palette;
            // Each byte value selects one of 256 echogram colours.
            for (int j = 0; j < 256; j++)
            {
                bmpPalette.Entries[j] = EchogramPalette.Colors[j];
            }
            tmpBmp.Palette = bmpPalette;

            // Transforms prepend, so the rotation applies first and bitmap point (x, y) ends at
            // (y, x * Height / echoLen). Each ping row becomes a screen column, with the tail ping
            // at the left, and its samples stretch down the full height. For example, Height 400
            // and echoLen 800 put sample 400 at y 200.
            _grafix?.Graphics.ResetTransform();
            _grafix?.Graphics.ScaleTransform(1, -(float)(Height) / width);
            _grafix?.Graphics.RotateTransform(-90);
            _grafix?.Graphics.DrawImage(tmpBmp, new Point(0, 0));
            tmpBmp.Dispose();
        }

        private void DrawScaleToBuffer(EchogramHeader header)
        {
            // Right-to-left text with near alignment anchors each label's right end at the given
            // x, so labels sit 5 pixels in from the right edge.
            StringFormat stringFormat = new()
                                            {
                                                FormatFlags = StringFormatFlags.DirectionRightToLeft,
                                                Alignment = StringAlignment.Near,
                                                LineAlignment = StringAlignment.Near
                                            };
            Font scaleFont = new("Arial", 10);
            SolidBrush scaleBrush = new(EchogramPalette.TextColor);
            Pen scalePen = new(EchogramPalette.GridColor, 1) { DashStyle = DashStyle.Dash, DashPattern = new[] { 5f, 5f } };

            // Full scale width in metres, converted to feet when that unit is selected. Steps and
            // labels then use the same unit.
            double max = header.WidthOfScale_mm / 1000.0;
            if (ProgramSettings.DistanceUnit == ProgramSettings.DistanceUnits.FEET)
            {
                max = (double)DataHelper.Metres_To_Feet(max, 0.01, 2);
            }
            if (header.WidthOfScale_mm > 0)
            {
                double scaleStep = 0.1f;
                // Takes the largest step below max that leaves at least five steps in the range,
                // since (max + step) / step >= 6 means max / step >= 5. For example, max 20 skips
                // 25, rejects 10 (ratio 3) and 5 (ratio 5), and takes 2 (ratio 11). When none
                // fits, as with max 0.5, the 0.1 default stays.
                for (int i = 0; i < SCALE_STEPS.Length; i++)
                {
                    if (max <= SCALE_STEPS[i])
                    {
                        continue;
                    }
                    double temp = (max + SCALE_STEPS[i]) / SCALE_STEPS[i];
                    if (temp >= 6)
                    {
                        scaleStep = SCALE_STEPS[i];
                        break;
                    }
                }

                // Pixels per step, at least 1 so that a tiny Height still ends the loop.
                int lineInterval = Math.Max(1, (int)(Height / max * scaleStep));
                _grafix?.Graphics.ResetTransform();
                double j = 0.0;
                // Grid lines and labels run down from the top, one step apart. For example, Height
                // 400, max 20 and step 2 give 40-pixel spacing labelled 0.00, 2.00, 4.00 and so
                // on.
                for (int k = 0; k < Height; k += lineInterval)
                {
                    _grafix?.Graphics.DrawLine(scalePen, 0, k, Width, k);
                    _grafix?.Graphics.DrawString(j.ToString("0.00"), scaleFont, scaleBrush, Width - 5, k, stringFormat);
                    j += scaleStep;
                }

                double lastvalue = max;
                // The full-scale value goes at the bottom edge. Far line alignment places the text
                // above that edge so it stays visible.
                stringFormat.LineAlignment = StringAlignment.Far;
                _grafix?.Graphics.DrawString(lastvalue.ToString("0.00"), scaleFont, scaleBrush, Width - 5, Height,
                    stringFormat);
            }

            scaleFont.Dispose();
            scaleBrush.Dispose();
            scalePen.Dispose();
            stringFormat.Dispose();
        }

        private void DrawDepthTrackToBuffer(EchogramHeader[] headers, int headersTail)
        {
            GraphicsPath depthTrackMainPath = new();
            Pen depthTrackPen = new(EchogramPalette.TrackAColor, 1);

            // One point per column, reading headers from the tail and wrapping round the ring, so
            // a header array shorter than Width repeats.
            Point[] depthPoints = new Point[Width];
            int headersIndex = headersTail;
            for (int i = 0; i < Width; i++)
            {
                EchogramHeader header = headers[headersIndex];
                headersIndex = (headersIndex + 1) % headers.Length;

                int depth = header.Depth_mm;
                if (header.WidthOfScale_mm > 0)
                {
                    // Same mapping as the echogram height: depth as a fraction of scale width
                    // times Height, rounded. For example, 5000 mm of 20000 mm on Height 400 gives
                    // y 100. Columns with no scale width sit at the top.
                    int yScale = (int)Math.Round(depth * Height / (double)header.WidthOfScale_mm);
                    depthPoints[i] = new Point(i, yScale);
                }
                else
                {
                    depthPoints[i] = new Point(i, 0);
                }
            }

            depthTrackMainPath.AddLines(depthPoints);
            _grafix?.Graphics.DrawPath(depthTrackPen, depthTrackMainPath);

            depthTrackMainPath.Dispose();
            depthTrackPen.Dispose();
        }

        private void DrawBreakLineToBuffer(EchogramHeader[] headers, int headersTail)
        {
            Pen breakLinePen = new(Color.Red, 1) { DashStyle = DashStyle.Dash, DashPattern = new[] { 5f, 5f } };

            int headersIndex = headersTail;
            // Expected values start from the tail header itself, so the first column never shows a
            // break.
            int pingNo = headers[headersIndex].PingNo;
            int startOfScale = headers[headersIndex].StartOfScale_mm;
            int widthOfScale = headers[headersIndex].WidthOfScale_mm;
            int soundVelocity = headers[headersIndex].SoundVelocity_mm_s;

            for (int x = 0; x < Width; x++)
            {
                EchogramHeader header = headers[headersIndex];
                headersIndex = (headersIndex + 1) % headers.Length;
                // Headers with no samples draw no line but still set what the next column is
                // expected to match.
                if (header.NumSamples != 0)
                {
                    if (((pingNo != header.PingNo) || (startOfScale != header.StartOfScale_mm) ||
                        (widthOfScale != header.WidthOfScale_mm)) ||
                        (soundVelocity != header.SoundVelocity_mm_s))
                    {
                        GraphicsPath breakLineMainPath = new();
                        breakLineMainPath.AddLines(new[] { new Point(x, 0), new Point(x, Height) });
                        _grafix?.Graphics.DrawPath(breakLinePen, breakLineMainPath);
                        breakLineMainPath.Dispose();
                    }
                }
                // The next ping is expected to be one higher, wrapping at 10000. So 9999 followed
                // by 0 counts as continuous, while 9999 followed by 5, or any change of scale
                // start, scale width or sound velocity, draws a break.
                pingNo = (header.PingNo + 1) % 10000;
                startOfScale = header.StartOfScale_mm;
                widthOfScale = header.WidthOfScale_mm;
                soundVelocity = header.SoundVelocity_mm_s;
            }

            breakLinePen.Dispose();
        }

        /// <summary>
        /// Releases the off-screen buffer and the context it came from.
        /// </summary>
        public void CleanUp()
        {
            _grafix?.Dispose();
            _context?.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
