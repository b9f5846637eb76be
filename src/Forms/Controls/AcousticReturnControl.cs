/*
 * Shows one ping's acoustic return as a trace of sample value against sample index, with a
 * horizontal line at the reported depth. Drawing goes to an off-screen buffer owned by the
 * control. DrawToBuffer clears that buffer, plots the trace, draws the depth line and invalidates;
 * OnPaint then copies the buffer to the screen. The buffer is reallocated at construction and on
 * each resize, so the next draw starts from a blank buffer of the new size. CleanUp releases the
 * buffer and its context.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GALLAREN.Utils;
using GALLAREN.Communication;

namespace GALLAREN.Forms.Controls
{
    public class AcousticReturnControl : UserControl
    {
        /// <summary>
        /// Context that allocates the off-screen buffer, taken from the shared manager in the
        /// constructor.
        /// </summary>
        private readonly BufferedGraphicsContext _context;

        /// <summary>
        /// Off-screen drawing surface. Every drawing method writes here, and OnPaint copies it out.
        /// </summary>
        private BufferedGraphics? _grafix;

        private IContainer components = null!;

        public AcousticReturnControl()
        {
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
            // Clears to palette entry 0, the background colour, so the control shows blank until
            // the first draw.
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
                Debug.WriteLine($"Acoustic return control resize exception: {ex}");
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            _grafix?.Render(e.Graphics);
        }

        public void DrawToBuffer(EchogramHeader header, byte[] echoSrc, int echoIdx, int ehcoLen)
        {
            try
            {
                if (_grafix?.Graphics is not null)
                {
                    // Each draw clears first, so nothing from the previous ping remains. An
                    // exception is only logged and can leave the buffer part drawn.
                    _grafix.Graphics.Clear(EchogramPalette.Colors[0]);
                    DrawAcousticReturnToBuffer(echoSrc, echoIdx, ehcoLen);
                    DrawDepthLineToBuffer(header);

                    // Only queues a repaint; OnPaint later copies the finished buffer to the
                    // screen.
                    Invalidate();
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Draw to acoustic return control buffer exception: {e}");
            }
        }

        private void DrawAcousticReturnToBuffer(byte[] echoSrc, int echoIdx, int echoLen)
        {
            GraphicsPath acousticReturnMainPath = new();
            Pen acousticReturnPen = new(EchogramPalette.TrackCColor, 1);

            // Sample values 0..255 span the width and sample indices span the height. For example,
            // Width 512, Height 400 and echoLen 800 give xScale 2 and yScale 0.5, so sample 300
            // with value 128 lands at (256, 150).
            float yScale = (float)Height / echoLen;
            float xScale = Width / 256.0f;

            // Longer returns are passed through StrMidle.Str_midle into a fixed 1600-entry array,
            // and those 1600 values are plotted with the height spread over 1600 rows instead of
            // echoLen.
            if (echoLen > 1600)
            {
                yScale = Height / 1600.0f;
                // Copies the ping's samples, starting at echoIdx in the source, into an array of
                // their own for the call.
                byte[] test1 = new byte[echoLen];
                byte[] test3 = new byte[1600];
                for (int i = 0; i < echoLen; i++)
                {
                    test1[i] = echoSrc[echoIdx + i];
                }
                StrMidle.Str_midle(test1, test3, echoLen, 1600);
                Point[] points2 = new Point[1600];
                for (int i = 0; i < 1600; i++)
                {
                    points2[i] = new Point(test3[i], i);
                }
                acousticReturnMainPath.AddLines(points2);
            }
            else
            {
                Point[] points = new Point[echoLen];
                for (var i = 0; i < echoLen; i++)
                {
                    points[i] = new Point(echoSrc[echoIdx + i], i);
                }
                acousticReturnMainPath.AddLines(points);
            }

            // The pen is shrunk by the inverse of the world scale, so the stretched trace is still
            // drawn about one pixel wide.
            acousticReturnPen.ScaleTransform(1.0f / xScale, 1.0f / yScale);
            // Reset so the scale does not compound with a transform left in the buffer by an
            // earlier draw.
            _grafix?.Graphics.ResetTransform();
            _grafix?.Graphics.ScaleTransform(xScale, yScale);
            _grafix?.Graphics.DrawPath(acousticReturnPen, acousticReturnMainPath);

            acousticReturnMainPath.Dispose();
            acousticReturnPen.Dispose();
        }

        private void DrawDepthLineToBuffer(EchogramHeader header)
        {
            Pen depthPen = new(EchogramPalette.TrackAColor, 2);

            int depth = header.Depth_mm;
            if (header.WidthOfScale_mm > 0)
            {
                // Maps depth as a fraction of the scale width to pixels from the top. For example,
                // depth 5000 mm, scale 20000 mm and Height 400 put the line at y 100. No line is
                // drawn when the scale width is zero or negative.
                float yScale = depth * Height / (float)header.WidthOfScale_mm;

                // Identity transform, because the trace left the buffer scaled to sample units.
                _grafix?.Graphics.ResetTransform();
                _grafix?.Graphics.DrawLine(depthPen, 0, yScale, Width, yScale);
            }

            depthPen.Dispose();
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
