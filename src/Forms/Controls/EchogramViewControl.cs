/*
 * Shows a live echogram beside an acoustic return view, fed from a shared echo queue that a 50 ms
 * UI timer polls once Start is called. Each tick does one of three things: it rebuilds the ring
 * buffers, resizes them to the echogram's client area, or drains a batch of rows. For a batch,
 * each row's header and shifted samples go into the ring buffers and the acoustic return view
 * draws that row; the echogram then draws the whole buffered history and the label shows the last
 * row's depth. InitCircularBuf must supply the queue before ticks can do more than resize.
 */
using GALLAREN.Communication;
using GALLAREN.Forms.Controls;
using GALLAREN.Utils;
using System.Drawing;
using System.Windows.Forms;

namespace GALLAREN.Forms.Controls
{
    public class EchogramViewControl : UserControl
    {
        private readonly App _app;

        private readonly EchogramControl EchogramControl;
        private readonly AcousticReturnControl AcousticReturnControl;
        private EchosQueue _circularBuf = null;
        /// <summary>
        /// Holds one header per pixel column of the echogram and _echoWidth samples per column.
        /// Both stay null until the first DataRezise, and ticks return early until then.
        /// </summary>
        private CBuffer<EchogramHeader> _headers = null;
        private CBuffer<byte> _echosData = null;

        public System.Windows.Forms.SplitContainer Split;
        private System.Windows.Forms.Panel EchogramPanel;
        private System.Windows.Forms.Panel AcousticReturnPanel;
        public System.Windows.Forms.Label ViewLabel;
        public System.Windows.Forms.Label DepthValue;
        private System.Windows.Forms.Panel Header;
        private System.Windows.Forms.TableLayoutPanel HeaderGrid;
        private System.Windows.Forms.TableLayoutPanel Grid;
        /// <summary>
        /// Sample count per row from the last read. It is zero until the first batch arrives.
        /// </summary>
        private int _echoWidth = 0;
        private int _windowWidth = 0;
        private int _windowHeight = 0;
        /// <summary>
        /// Set when the row width changes, so that the next tick rebuilds the buffers instead of
        /// drawing.
        /// </summary>
        private bool _dataSizeChanged = false;
        private readonly System.Windows.Forms.Timer _timerUpdate = new System.Windows.Forms.Timer();
        /// <summary>
        /// Scratch arrays that the queue fills each tick. Row n's samples start at n * nCols.
        /// </summary>
        private byte[] _bulkEchos = new byte[256 * 240];
        private EchogramHeader[] _bulkHeaders = new EchogramHeader[15];

        public EchogramViewControl(App app)
        {
            _app = app;

            EchogramPalette.InitPalette(ProgramSettings.EchogramPalette);

            InitializeComponent();

            EchogramControl = new EchogramControl(app);
            EchogramControl.Dock = DockStyle.Fill;
            EchogramPanel.Controls.Add(EchogramControl);

            AcousticReturnControl = new AcousticReturnControl();
            AcousticReturnControl.Dock = DockStyle.Fill;
            AcousticReturnPanel.Controls.Add(AcousticReturnControl);

            // The timer ticks on the UI thread, so ticks and drawing run one at a time. It stays
            // stopped until Start.
            _timerUpdate.Interval = 50;
            _timerUpdate.Tick += OnTimerUpdate;
        }

        public void InitCircularBuf(EchosQueue circularBuf)
        {
            _circularBuf = circularBuf;
        }

        public void Start()
        {
            _timerUpdate.Start();
        }

        public void Stop()
        {
            _timerUpdate.Stop();
        }

        /// <summary>
        /// Replaces both ring buffers with empty ones sized to the echogram area and the current
        /// row width, discarding all history. For example, a width of 600 px with 240 samples per
        /// row gives 600 headers and 144000 bytes.
        /// </summary>
        private void DataRezise()
        {
            try
            {
                _windowWidth = this.EchogramControl.ClientSize.Width;
                _windowHeight = this.EchogramControl.ClientSize.Height;

                _headers = new CBuffer<EchogramHeader>(_windowWidth);
                _echosData = new CBuffer<byte>(_echoWidth * _windowWidth);

                _dataSizeChanged = false;
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Resizes the existing buffers to the new client size. Before the first DataRezise both
        /// are null, so only the stored size changes, which stops the size check from firing again.
        /// </summary>
        private void BuffersRezise()
        {
            try
            {
                _windowWidth = this.EchogramControl.ClientSize.Width;
                _windowHeight = this.EchogramControl.ClientSize.Height;
                _headers?.Resize(_windowWidth);
                _echosData?.Resize(_echoWidth * _windowWidth);
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// On a fresh control the first tick only records the size. The second reads a batch,
        /// stores its new width and drops the batch. The third builds the buffers, and drawing
        /// starts on the tick after that.
        /// </summary>
        private void OnTimerUpdate(object sender, System.EventArgs e)
        {
            try
            {
                if (_dataSizeChanged)
                {
                    DataRezise();
                    System.Diagnostics.Debug.WriteLine("DATA RESIZE...");
                    return;
                }

                if (_windowWidth != this.EchogramControl.ClientSize.Width ||
                        _windowHeight != this.EchogramControl.ClientSize.Height)
                {
                    BuffersRezise();
                    System.Diagnostics.Debug.WriteLine("BUFFERS RESIZE...");
                    return;
                }

                if (_circularBuf == null) return;
                // A false result or an empty batch ends the tick without drawing.
                if (!_circularBuf.ReadEchosAsync(ref _bulkHeaders, ref _bulkEchos,
                                                         out var nRows, out var nCols, 5))
                    return;
                if (nRows <= 0 || nCols <= 0) return;

                // A new row width invalidates the buffer layout, so this batch is dropped and the
                // rebuild happens on the next tick.
                if (_echoWidth != nCols)
                {
                    _echoWidth = nCols;
                    _dataSizeChanged = true;
                    return;
                }

                if (_echosData == null || _headers == null) return;

                // After the loop this holds the last row's header, which the echogram and the
                // depth label use.
                var header = _bulkHeaders[0];
                for (var n = 0; n < nRows; n++)
                {
                    header = _bulkHeaders[n];

                    _headers.Add(header);

                    var voltRangeMilliMeters = header.WidthOfScale_mm;
                    // Pixels per millimetre is nCols / WidthOfScale_mm, so the scale start becomes
                    // a column offset: 240 columns over a 60000 mm scale starting at 5000 mm gives
                    // a shift of 20 columns. A row without a scale width is not shifted, as the
                    // quotient would be infinite or NaN.
                    var shiftPx = voltRangeMilliMeters == 0 ? 0 : (int)System.Math.Round(nCols / (double)voltRangeMilliMeters * header.StartOfScale_mm);

                    if (shiftPx == 0)
                    {
                        _echosData.Add(_bulkEchos, source_start_index: n * nCols, nCols);
                    }
                    else if (shiftPx > 0)
                    {
                        // With a positive shift, zero fill goes first and the row's last shiftPx
                        // samples are dropped, so the row still adds nCols entries. Clamping keeps
                        // the count from going negative.
                        shiftPx = System.Math.Min(shiftPx, nCols);
                        _echosData.Add(0, shiftPx);
                        _echosData.Add(_bulkEchos, source_start_index: n * nCols, nCols - shiftPx);
                    }
                    else
                    {
                        // A scale starting at -5000 mm, with the numbers above, gives a shift of
                        // -20. The first 20 samples are skipped and 20 zero entries are appended
                        // at the end.
                        shiftPx = System.Math.Abs(shiftPx);
                        shiftPx = System.Math.Min(shiftPx, nCols);
                        _echosData.Add(_bulkEchos, source_start_index: n * nCols + shiftPx, nCols - shiftPx);
                        _echosData.Add(0, shiftPx);
                    }

                    // Position of the row just added, so the acoustic return view draws only this
                    // row.
                    var index = _echosData.HeadIndex(_echoWidth);

                    AcousticReturnControl.DrawToBuffer(header, _echosData.Data, index, _echoWidth);
                }

                // Runs once per batch from the buffer tails, after every row in the batch is
                // stored.
                EchogramControl.DrawToBuffer(header,
                                    _headers.Data, _headers.Tail, _echosData.Data, _echosData.Tail, _echoWidth);

                UpdateDataTable(header);

            }
            catch (System.Exception ex)
            {
                // A failure is only logged. The rest of the tick is abandoned, and the next tick
                // starts over.
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }

        private void UpdateDataTable(EchogramHeader header)
        {
            // For example, a Depth_mm of 12345 shows as 12.35 m. Unit settings other than feet
            // fall back to metres.
            var depthM = header.Depth_mm / 1000d;
            switch (ProgramSettings.DistanceUnit)
            {
                case ProgramSettings.DistanceUnits.FEET:
                    var depthFt = DataHelper.Metres_To_Feet(depthM);
                    DepthValue.Text = depthFt.ToString("0.00") + " ft";
                    break;

                case ProgramSettings.DistanceUnits.METERS:
                default:
                    DepthValue.Text = depthM.ToString("0.00") + " m";
                    break;
            }
        }

        /// <summary>
        /// The timer is not stopped here; Stop does that.
        /// </summary>
        public void CleanUp()
        {
            EchogramControl.CleanUp();
            AcousticReturnControl.CleanUp();
        }

        #region WinForm Designer Region (WIDGETS)

        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a two-row grid. The top row is an auto-sized header with the view label at left
        /// and the depth readout at right. Below it is a split container whose left panel hosts the
        /// echogram and whose right panel hosts the acoustic return view.
        /// </summary>
        private void InitializeComponent()
        {
            Split = new SplitContainer();
            EchogramPanel = new Panel();
            AcousticReturnPanel = new Panel();
            ViewLabel = new Label();
            DepthValue = new Label();
            Header = new Panel();
            HeaderGrid = new TableLayoutPanel();
            Grid = new TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)Split).BeginInit();
            Split.Panel1.SuspendLayout();
            Split.Panel2.SuspendLayout();
            Split.SuspendLayout();
            Header.SuspendLayout();
            HeaderGrid.SuspendLayout();
            Grid.SuspendLayout();
            SuspendLayout();
            // 
            // Split
            // 
            Split.BackColor = Color.Transparent;
            Split.Dock = DockStyle.Fill;
            Split.Location = new Point(0, 30);
            Split.Margin = new Padding(0);
            Split.Name = "Split";
            // 
            // Split.Panel1
            // 
            Split.Panel1.Controls.Add(EchogramPanel);
            // 
            // Split.Panel2
            // 
            Split.Panel2.Controls.Add(AcousticReturnPanel);
            Split.Size = new Size(838, 530);
            Split.SplitterDistance = 598;
            Split.SplitterWidth = 3;
            Split.TabIndex = 0;
            // 
            // EchogramPanel
            // 
            EchogramPanel.BackColor = Color.Transparent;
            EchogramPanel.Dock = DockStyle.Fill;
            EchogramPanel.Location = new Point(0, 0);
            EchogramPanel.Margin = new Padding(0);
            EchogramPanel.Name = "EchogramPanel";
            EchogramPanel.Size = new Size(598, 530);
            EchogramPanel.TabIndex = 0;
            // 
            // AcousticReturnPanel
            // 
            AcousticReturnPanel.Dock = DockStyle.Fill;
            AcousticReturnPanel.Location = new Point(0, 0);
            AcousticReturnPanel.Margin = new Padding(2, 0, 0, 0);
            AcousticReturnPanel.Name = "AcousticReturnPanel";
            AcousticReturnPanel.Size = new Size(237, 530);
            AcousticReturnPanel.TabIndex = 0;
            // 
            // ViewLabel
            // 
            ViewLabel.AutoSize = true;
            ViewLabel.BackColor = Color.Transparent;
            ViewLabel.Dock = DockStyle.Left;
            ViewLabel.Font = new Font("Segoe UI", 20F, FontStyle.Bold, GraphicsUnit.Pixel);
            ViewLabel.Location = new Point(0, 0);
            ViewLabel.Margin = new Padding(0);
            ViewLabel.Name = "ViewLabel";
            ViewLabel.Size = new Size(35, 28);
            ViewLabel.TabIndex = 4;
            ViewLabel.Text = "XF";
            // 
            // DepthValue
            // 
            DepthValue.AutoSize = true;
            DepthValue.Dock = DockStyle.Fill;
            DepthValue.Font = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
            DepthValue.Location = new Point(770, 0);
            DepthValue.Margin = new Padding(0);
            DepthValue.Name = "DepthValue";
            DepthValue.Size = new Size(68, 28);
            DepthValue.TabIndex = 0;
            DepthValue.Text = "- - - m";
            // 
            // Header
            // 
            Header.AutoSize = true;
            Header.BackColor = Color.White;
            Header.Controls.Add(HeaderGrid);
            Header.Dock = DockStyle.Top;
            Header.Location = new Point(0, 0);
            Header.Margin = new Padding(0, 0, 0, 2);
            Header.Name = "Header";
            Header.Size = new Size(838, 28);
            Header.TabIndex = 1;
            // 
            // HeaderGrid
            // 
            HeaderGrid.AutoSize = true;
            HeaderGrid.ColumnCount = 2;
            HeaderGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            HeaderGrid.ColumnStyles.Add(new ColumnStyle());
            HeaderGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 19F));
            HeaderGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 19F));
            HeaderGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 19F));
            HeaderGrid.Controls.Add(ViewLabel, 0, 0);
            HeaderGrid.Controls.Add(DepthValue, 1, 0);
            HeaderGrid.Dock = DockStyle.Fill;
            HeaderGrid.Location = new Point(0, 0);
            HeaderGrid.Margin = new Padding(0);
            HeaderGrid.Name = "HeaderGrid";
            HeaderGrid.RowCount = 1;
            HeaderGrid.RowStyles.Add(new RowStyle());
            HeaderGrid.Size = new Size(838, 28);
            HeaderGrid.TabIndex = 5;
            // 
            // Grid
            // 
            Grid.AutoSize = true;
            Grid.ColumnCount = 1;
            Grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            Grid.Controls.Add(Header, 0, 0);
            Grid.Controls.Add(Split, 0, 1);
            Grid.Dock = DockStyle.Fill;
            Grid.Location = new Point(0, 0);
            Grid.Margin = new Padding(0);
            Grid.Name = "Grid";
            Grid.RowCount = 2;
            Grid.RowStyles.Add(new RowStyle());
            Grid.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            Grid.Size = new Size(838, 560);
            Grid.TabIndex = 2;
            // 
            // EchogramViewControl
            // 
            AutoScaleDimensions = new SizeF(11F, 28F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Controls.Add(Grid);
            Font = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
            Margin = new Padding(0);
            Name = "EchogramViewControl";
            Size = new Size(838, 560);
            Split.Panel1.ResumeLayout(false);
            Split.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)Split).EndInit();
            Split.ResumeLayout(false);
            Header.ResumeLayout(false);
            Header.PerformLayout();
            HeaderGrid.ResumeLayout(false);
            HeaderGrid.PerformLayout();
            Grid.ResumeLayout(false);
            Grid.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
