/*
 * Lays out three settings panels in a three-column, three-row table: one common panel and two
 * single-channel panels built for ESID.HIGH and ESID.LOW. UpdateLayout picks the arrangement from
 * the width it is given. The constructor passes ProgramSettings unit changes to all three panels.
 * It also enables or disables them together when the app's settings report an initialised change.
 * In the middle width range only one channel panel sits beside the common panel; _currentTab
 * records which one, and the toggle button on either channel panel swaps it.
 */
#nullable enable
using System;
using System.Windows.Forms;
using static GALLAREN.Communication.Protocol;
using GALLAREN.Forms.Controls;
using GALLAREN.Utils;

namespace GALLAREN.Forms
{
    public class ConfigurationPage : UserControl
    {
        #region Private Members

        /// <summary>
        /// Handed to every child panel; its Settings.InitialisedChanged event drives enabling.
        /// </summary>
        private readonly App _app;
        /// <summary>
        /// Which channel panel sits in column 1 of the regular layout. It starts at ESID.HIGH,
        /// OnToggleBtn_Clicked flips it and SetLayout_Regular reads it.
        /// </summary>
        private           ESID _currentTab;

        /// <summary>
        /// The three panels are built once here and re-added to ContentGrid on every layout change,
        /// never recreated.
        /// </summary>
        private readonly ESCommonSettingsControl CommonSettings;
        private readonly ESSingleSettingsControl HFSettings;
        private readonly ESSingleSettingsControl LFSettings;

        #endregion
        
        #region Constructor

        /// <summary>
        /// No panel is put into ContentGrid here, so nothing shows until UpdateLayout runs.
        /// </summary>
        public ConfigurationPage(App app)
        {
            _app = app;

            CommonSettings = new ESCommonSettingsControl(_app);
            HFSettings = new ESSingleSettingsControl(ESID.HIGH, _app);
            LFSettings = new ESSingleSettingsControl(ESID.LOW, _app);

            // Makes the first regular layout show HFSettings, matching the first branch of
            // SetLayout_Regular.
            _currentTab = ESID.HIGH;

            InitializeComponent();
            
            // Both channel panels share one handler, so clicking either toggle swaps which one is
            // shown.
            HFSettings.ToggleBtnClicked += OnToggleBtn_Clicked;
            LFSettings.ToggleBtnClicked += OnToggleBtn_Clicked;
            
            // Each panel is subscribed on its own; the page does not relay the unit change.
            ProgramSettings.DistanceUnitChanged += CommonSettings.OnApp_UnitsChanged;
            ProgramSettings.DistanceUnitChanged += HFSettings.OnApp_UnitsChanged;
            ProgramSettings.DistanceUnitChanged += LFSettings.OnApp_UnitsChanged;

            _app.Settings.InitialisedChanged += OnSettings_InitialisedChanged;

            //By default, dock them all
            CommonSettings.Dock = DockStyle.Fill;
            // Fill is only the starting dock; every SetLayout method resets it to Top.
            HFSettings.Dock = DockStyle.Fill;
            LFSettings.Dock = DockStyle.Fill;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// One flag goes to all three panels, so false disables all of them at once.
        /// </summary>
        private void OnSettings_InitialisedChanged(bool initialised)
        {
            CommonSettings.Enable(initialised);
            HFSettings.Enable(initialised);
            LFSettings.Enable(initialised);
        }

        /// <summary>
        /// Both channel panels are removed before one is added, so whichever was in the grid is
        /// replaced. Removing a control that is not in the collection does nothing.
        /// </summary>
        private void OnToggleBtn_Clicked()
        {
            if (_currentTab == ESID.HIGH)
            {
                // Drawing is held off around the swap so the briefly empty cell is not painted;
                // each branch resumes drawing before it ends.
                ControlHelper.SuspendDrawing(this);

                ContentGrid.Controls.Remove(HFSettings);
                ContentGrid.Controls.Remove(LFSettings);
                
                ContentGrid.Controls.Add(LFSettings, 1, 0);
                
                ControlHelper.ResumeDrawing(this);

                // Updated after the swap so a later SetLayout_Regular puts back the same panel.
                _currentTab = ESID.LOW;
            }
            else
            {
                ControlHelper.SuspendDrawing(this);

                ContentGrid.Controls.Remove(HFSettings);
                ContentGrid.Controls.Remove(LFSettings);
                
                ContentGrid.Controls.Add(HFSettings, 1, 0);

                ControlHelper.ResumeDrawing(this);

                _currentTab = ESID.HIGH;
            }
        }

        #endregion

        #region  Public Methods

        /// <summary>
        /// Clamps the width to at least 400, then picks a layout. For example, 1600 gives wide with
        /// three columns of about 533.3, 1200 gives regular with two columns of 600, and 300 is
        /// raised to 400 and gives slim.
        /// </summary>
        public void UpdateLayout(int width)
        {
            width = Math.Max(width, 400);
            
            // The bounds are exclusive: exactly 1500 goes to regular and exactly 1000 goes to
            // slim.
            if (width > 1500)
            {
                SetLayout_Wide(width);
            }
            else if (width > 1000)
            {
                SetLayout_Regular(width);
            }
            else
            {
                SetLayout_Slim(width);
            }
        }

        /// <summary>
        /// Stacks all three panels in column 0, rows 0 to 2, each with an 8 pixel bottom gap.
        /// </summary>
        private void SetLayout_Slim(float width)
        {
            //Remove all controls
            ContentGrid.Controls.Clear();
            
            //Add control regions
            ContentGrid.ColumnStyles.Insert(0, new ColumnStyle(SizeType.Absolute, width));
            // Columns 1 and 2 are zero wide, so all content sits in the one full-width column.
            ContentGrid.ColumnStyles.Insert(1, new ColumnStyle(SizeType.Absolute, 0));
            ContentGrid.ColumnStyles.Insert(2, new ColumnStyle(SizeType.Absolute, 0));
            
            ContentGrid.Controls.Add(CommonSettings, 0, 0);
            CommonSettings.Margin = new Padding(0, 0, 0, 8);
            CommonSettings.Dock = DockStyle.Top;
            
            ContentGrid.Controls.Add(HFSettings, 0, 1);
            HFSettings.Margin = new Padding(0, 0, 0, 8);
            HFSettings.Dock = DockStyle.Top;
            // Slim and wide use the default header; only the regular layout uses the alternate
            // one.
            HFSettings.SetDefaultHeader();
            
            ContentGrid.Controls.Add(LFSettings, 0, 2);
            LFSettings.Margin = new Padding(0, 0, 0, 8);
            LFSettings.Dock = DockStyle.Top;
            LFSettings.SetDefaultHeader();
        }
        
        /// <summary>
        /// Two equal columns, so width 1200 gives 600 each. The common panel goes in column 0, the
        /// channel panel chosen by _currentTab goes in column 1, and the third column is zero wide.
        /// </summary>
        private void SetLayout_Regular(float width)
        {
            //Remove all controls
            ContentGrid.Controls.Clear();
            
            //Add control regions
            ContentGrid.ColumnStyles.Insert(0, new ColumnStyle(SizeType.Absolute, width / 2.0f));
            ContentGrid.ColumnStyles.Insert(1, new ColumnStyle(SizeType.Absolute, width / 2.0f));
            ContentGrid.ColumnStyles.Insert(2, new ColumnStyle(SizeType.Absolute, 0));
            
            ContentGrid.Controls.Add(CommonSettings, 0, 0);
            CommonSettings.Margin = new Padding(0, 0, 8, 0);
            CommonSettings.Dock = DockStyle.Top;
            
            // Only the current channel panel is added; the other stays out of the grid until
            // toggled in.
            if (_currentTab == ESID.HIGH)
            {
                ContentGrid.Controls.Add(HFSettings, 1, 0);
                HFSettings.Margin = new Padding(0, 0, 0, 0);
                HFSettings.Dock = DockStyle.Top;
                HFSettings.SetAltHeader();
            }
            else
            {
                ContentGrid.Controls.Add(LFSettings, 1, 0);
                HFSettings.Margin = new Padding(0, 0, 0, 0);
                HFSettings.Dock = DockStyle.Top;
                HFSettings.SetAltHeader();
            }
            
            // LFSettings gets its margin, dock and header in either branch, so it is ready when
            // toggled in.
            LFSettings.Margin = new Padding(0, 0, 0, 0);
            LFSettings.Dock = DockStyle.Top;
            LFSettings.SetAltHeader();
        }

        /// <summary>
        /// Three equal columns, so width 1800 gives 600 each, with every panel in row 0. The first
        /// two panels get an 8 pixel right margin to separate the columns; the last gets none.
        /// </summary>
        private void SetLayout_Wide(float width)
        {
            //Remove all controls
            ContentGrid.Controls.Clear();
            
            //Add control regions
            ContentGrid.ColumnStyles.Insert(0, new ColumnStyle(SizeType.Absolute, width / 3.0f));
            ContentGrid.ColumnStyles.Insert(1, new ColumnStyle(SizeType.Absolute, width / 3.0f));
            ContentGrid.ColumnStyles.Insert(2, new ColumnStyle(SizeType.Absolute, width / 3.0f));
            
            ContentGrid.Controls.Add(CommonSettings, 0, 0);
            CommonSettings.Margin = new Padding(0, 0, 8, 0);
            CommonSettings.Dock = DockStyle.Top;
            
            ContentGrid.Controls.Add(HFSettings, 1, 0);
            HFSettings.Margin = new Padding(0, 0, 8, 0);
            HFSettings.Dock = DockStyle.Top;
            HFSettings.SetDefaultHeader();
            
            ContentGrid.Controls.Add(LFSettings, 2, 0);
            LFSettings.Margin = new Padding(0, 0, 0, 0);
            LFSettings.Dock = DockStyle.Top;
            LFSettings.SetDefaultHeader();
        }
        
        #endregion
        
        #region Component Designer generated code
        
        private System.ComponentModel.IContainer? components = null;
        private System.Windows.Forms.Panel Content;
        /// <summary>
        /// Table that every layout method clears and refills; the Content panel hosts it docked to
        /// fill.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel ContentGrid;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is released only on an explicit Dispose; base.Dispose
            // handles the child controls.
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
            this.Content = new System.Windows.Forms.Panel();
            this.ContentGrid = new System.Windows.Forms.TableLayoutPanel();
            this.Content.SuspendLayout();
            this.SuspendLayout();
            // 
            // Content
            // 
            this.Content.AutoSize = true;
            this.Content.Controls.Add(this.ContentGrid);
            this.Content.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Content.Location = new System.Drawing.Point(0, 0);
            this.Content.Margin = new System.Windows.Forms.Padding(0);
            this.Content.Name = "Content";
            this.Content.Size = new System.Drawing.Size(291, 0);
            this.Content.TabIndex = 0;
            // 
            // ContentGrid
            // 
            this.ContentGrid.AutoSize = true;
            this.ContentGrid.ColumnCount = 3;
            this.ContentGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.ContentGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.ContentGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.ContentGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ContentGrid.Location = new System.Drawing.Point(0, 0);
            this.ContentGrid.Margin = new System.Windows.Forms.Padding(0);
            this.ContentGrid.Name = "ContentGrid";
            this.ContentGrid.RowCount = 3;
            this.ContentGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.ContentGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.ContentGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.ContentGrid.Size = new System.Drawing.Size(291, 0);
            this.ContentGrid.TabIndex = 0;
            // 
            // ConfigurationPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(11F, 28F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.Content);
            this.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ConfigurationPage";
            this.Size = new System.Drawing.Size(291, 0);
            this.Content.ResumeLayout(false);
            this.Content.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
        #endregion
    }
}
