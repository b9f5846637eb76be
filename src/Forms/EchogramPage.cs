/*
 * Shows two echogram views in a horizontal SplitContainer under a header with a channel selector.
 * One view reads the app's HF buffer and the other the LF buffer. The selector collapses either
 * half to show a single view. The outer splitter is re-centred whenever its client size changes.
 * Each view has its own inner splitter; after the user releases one and it moves, both are set to
 * the same distance so the views stay aligned.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using GALLAREN.Forms.Controls;
using GALLAREN.Utils;

namespace GALLAREN.Forms
{
    public class EchogramPage : UserControl
    {
        private readonly App _app;
        
        /// <summary>
        /// Set when the mouse is released on either inner splitter and cleared by the next
        /// SplitterMoved. Only user drags are copied across, and the distances set in code find it
        /// false and return.
        /// </summary>
        private       bool            _splitterReleased = false;
        private readonly EchogramViewControl HFView;
        private readonly EchogramViewControl LFView;
        
        private System.Windows.Forms.Panel Border;
        private System.Windows.Forms.Panel Card;
        private System.Windows.Forms.SplitContainer Split;
        private System.Windows.Forms.Panel LFPanel;
        private System.Windows.Forms.Panel Header;
        private System.Windows.Forms.TableLayoutPanel HeaderGrid;
        private System.Windows.Forms.Label HeaderLabel;
        private System.Windows.Forms.ComboBox ChannelCtl;
        private System.Windows.Forms.Panel HFPanel;

        /// <summary>
        /// InitializeComponent must run first, because Header, Split and both panels it creates are
        /// used below.
        /// </summary>
        public EchogramPage(App app)
        {
            _app = app;

            InitializeComponent();
            Header.BackColor = TorteFen.Blue;
            
            Split.ClientSizeChanged += OnSplit_ClientSizeChanged;

            HFView = new EchogramViewControl(app);
            HFView.Dock = DockStyle.Fill;
            HFPanel.Controls.Add(HFView);
            
            LFView = new EchogramViewControl(app);
            LFView.Dock = DockStyle.Fill;
            LFPanel.Controls.Add(LFView);
            
            // Each view's buffer is attached before Start is called.
            HFView.InitCircularBuf(_app.HFEchoDataBuf);
            HFView.ViewLabel.Text = "High Frequency";
            HFView.Split.MouseUp += OnViewSplit_MouseUp;
            HFView.Split.SplitterMoved += OnViewSplit_SplitterMoved;
            HFView.Start();

            LFView.InitCircularBuf(_app.LFEchoDataBuf);
            LFView.ViewLabel.Text = "Low Frequency";
            LFView.Split.MouseUp += OnViewSplit_MouseUp;
            LFView.Split.SplitterMoved += OnViewSplit_SplitterMoved;
            LFView.Start();

            ChannelCtl.Items.AddRange(new[]
            {
                "Dual",
                "HF Only",
                "LF Only"
            });
            // Index 0 is "Dual", matching the designer state where neither half is collapsed.
            // SelectionChangeCommitted fires only on a user change, so this line does not run the
            // handler.
            ChannelCtl.SelectedIndex = 0;
            ChannelCtl.SelectionChangeCommitted += OnChannelCtl_SelectionChangeCommitted;
        }

        /// <summary>
        /// Sets only the page size; the children follow through docking.
        /// </summary>
        public void SetLayout(int width, int height)
        {
            Width = width;
            Height = height;
        }

        private void OnSplit_ClientSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Halves the height, so 224 gives 112. The setter can throw when the value breaks
                // the panels' minimum sizes, such as at very small heights; the error is only
                // logged.
                Split.SplitterDistance = Split.Height / 2;
            }
            catch(Exception ex)
            {
                Debug.WriteLine(ex);
            }
        }

        private void OnChannelCtl_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Matches the item text against the strings added in the constructor; any other text
            // changes nothing.
            if (ChannelCtl.SelectedItem is string option)
            {
                if (option == "Dual")
                {
                    // Panel1 holds the HF view and Panel2 the LF view.
                    Split.Panel1Collapsed = false;
                    Split.Panel2Collapsed = false;
                }
                else if (option == "HF Only")
                {
                    Debug.WriteLine("Show HF");
                    Split.Panel1Collapsed = false;
                    Split.Panel2Collapsed = true;
                }
                else if (option == "LF Only")
                {
                    Debug.WriteLine("Hide HF");
                    Split.Panel1Collapsed = true;
                    Split.Panel2Collapsed = false;
                }
            }
        }

        private void OnViewSplit_MouseUp(object sender, EventArgs e)
        {
            _splitterReleased = true;
        }

        private void OnViewSplit_SplitterMoved(object sender, EventArgs e)
        {
            Debug.WriteLine("OnViewSplit_SplitterMoved");
            // A move with no release before it is ignored.
            if (!_splitterReleased)
                return;

            // Cleared before the distances are set, so the SplitterMoved events those sets raise
            // return at once.
            _splitterReleased = false;

            // The sender is whichever inner splitter moved; any other sender type is ignored.
            var view = sender as SplitContainer;

            if (view != null)
            {
                int distance = view.SplitterDistance;

                // Both splitters get the distance, including the one that raised the event.
                HFView.Split.SplitterDistance = distance;
                LFView.Split.SplitterDistance = distance;
            }
        }
        
        #region Component Designer generated code
        
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Border = new System.Windows.Forms.Panel();
            this.Card = new System.Windows.Forms.Panel();
            this.Split = new System.Windows.Forms.SplitContainer();
            this.HFPanel = new System.Windows.Forms.Panel();
            this.LFPanel = new System.Windows.Forms.Panel();
            this.Header = new System.Windows.Forms.Panel();
            this.HeaderGrid = new System.Windows.Forms.TableLayoutPanel();
            this.HeaderLabel = new System.Windows.Forms.Label();
            this.ChannelCtl = new System.Windows.Forms.ComboBox();
            this.Border.SuspendLayout();
            this.Card.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Split)).BeginInit();
            this.Split.Panel1.SuspendLayout();
            this.Split.Panel2.SuspendLayout();
            this.Split.SuspendLayout();
            this.Header.SuspendLayout();
            this.HeaderGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // Border
            // 
            this.Border.AutoSize = true;
            this.Border.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Border.Controls.Add(this.Card);
            this.Border.Controls.Add(this.Header);
            this.Border.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Border.Location = new System.Drawing.Point(0, 0);
            this.Border.Margin = new System.Windows.Forms.Padding(0);
            this.Border.Name = "Border";
            this.Border.Padding = new System.Windows.Forms.Padding(2);
            this.Border.Size = new System.Drawing.Size(278, 278);
            this.Border.TabIndex = 6;
            // 
            // Card
            // 
            this.Card.AutoSize = true;
            this.Card.BackColor = System.Drawing.Color.Transparent;
            this.Card.Controls.Add(this.Split);
            this.Card.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Card.Location = new System.Drawing.Point(2, 52);
            this.Card.Margin = new System.Windows.Forms.Padding(0);
            this.Card.Name = "Card";
            this.Card.Size = new System.Drawing.Size(274, 224);
            this.Card.TabIndex = 0;
            // 
            // Split
            // 
            this.Split.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Split.IsSplitterFixed = true;
            this.Split.Location = new System.Drawing.Point(0, 0);
            this.Split.Margin = new System.Windows.Forms.Padding(0);
            this.Split.Name = "Split";
            this.Split.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // Split.Panel1
            // 
            this.Split.Panel1.Controls.Add(this.HFPanel);
            // 
            // Split.Panel2
            // 
            this.Split.Panel2.Controls.Add(this.LFPanel);
            this.Split.Size = new System.Drawing.Size(274, 224);
            this.Split.SplitterDistance = 98;
            this.Split.SplitterWidth = 1;
            this.Split.TabIndex = 1;
            // 
            // HFPanel
            // 
            this.HFPanel.AutoSize = true;
            this.HFPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HFPanel.Location = new System.Drawing.Point(0, 0);
            this.HFPanel.Margin = new System.Windows.Forms.Padding(0);
            this.HFPanel.Name = "HFPanel";
            this.HFPanel.Size = new System.Drawing.Size(274, 98);
            this.HFPanel.TabIndex = 0;
            // 
            // LFPanel
            // 
            this.LFPanel.AutoSize = true;
            this.LFPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LFPanel.Location = new System.Drawing.Point(0, 0);
            this.LFPanel.Margin = new System.Windows.Forms.Padding(0);
            this.LFPanel.Name = "LFPanel";
            this.LFPanel.Size = new System.Drawing.Size(274, 125);
            this.LFPanel.TabIndex = 1;
            // 
            // Header
            // 
            this.Header.AutoSize = true;
            this.Header.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(87)))), ((int)(((byte)(159)))));
            this.Header.Controls.Add(this.HeaderGrid);
            this.Header.Dock = System.Windows.Forms.DockStyle.Top;
            this.Header.Location = new System.Drawing.Point(2, 2);
            this.Header.Margin = new System.Windows.Forms.Padding(0);
            this.Header.Name = "Header";
            this.Header.Padding = new System.Windows.Forms.Padding(16, 0, 16, 0);
            this.Header.Size = new System.Drawing.Size(274, 50);
            this.Header.TabIndex = 2;
            // 
            // HeaderGrid
            // 
            this.HeaderGrid.AutoSize = true;
            this.HeaderGrid.ColumnCount = 2;
            this.HeaderGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.HeaderGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.HeaderGrid.Controls.Add(this.HeaderLabel, 0, 0);
            this.HeaderGrid.Controls.Add(this.ChannelCtl, 1, 0);
            this.HeaderGrid.Dock = System.Windows.Forms.DockStyle.Top;
            this.HeaderGrid.Location = new System.Drawing.Point(16, 0);
            this.HeaderGrid.Margin = new System.Windows.Forms.Padding(0);
            this.HeaderGrid.Name = "HeaderGrid";
            this.HeaderGrid.RowCount = 1;
            this.HeaderGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.HeaderGrid.Size = new System.Drawing.Size(242, 50);
            this.HeaderGrid.TabIndex = 1;
            // 
            // HeaderLabel
            // 
            this.HeaderLabel.AutoSize = true;
            this.HeaderLabel.BackColor = System.Drawing.Color.Transparent;
            this.HeaderLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HeaderLabel.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.HeaderLabel.ForeColor = System.Drawing.Color.White;
            this.HeaderLabel.Location = new System.Drawing.Point(0, 0);
            this.HeaderLabel.Margin = new System.Windows.Forms.Padding(0);
            this.HeaderLabel.Name = "HeaderLabel";
            this.HeaderLabel.Size = new System.Drawing.Size(141, 50);
            this.HeaderLabel.TabIndex = 0;
            this.HeaderLabel.Text = "Echogram";
            this.HeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ChannelCtl
            // 
            this.ChannelCtl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ChannelCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ChannelCtl.FormattingEnabled = true;
            this.ChannelCtl.Location = new System.Drawing.Point(141, 0);
            this.ChannelCtl.Margin = new System.Windows.Forms.Padding(0);
            this.ChannelCtl.Name = "ChannelCtl";
            this.ChannelCtl.Size = new System.Drawing.Size(101, 36);
            this.ChannelCtl.TabIndex = 6;
            // 
            // EchogramPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.Border);
            this.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "EchogramPage";
            this.Size = new System.Drawing.Size(278, 278);
            this.Border.ResumeLayout(false);
            this.Border.PerformLayout();
            this.Card.ResumeLayout(false);
            this.Split.Panel1.ResumeLayout(false);
            this.Split.Panel1.PerformLayout();
            this.Split.Panel2.ResumeLayout(false);
            this.Split.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Split)).EndInit();
            this.Split.ResumeLayout(false);
            this.Header.ResumeLayout(false);
            this.Header.PerformLayout();
            this.HeaderGrid.ResumeLayout(false);
            this.HeaderGrid.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
        #endregion
    }
}
