/*
 * Shows a preferences dialog that loads each setting from the static program settings when it
 * opens. It writes a setting back as soon as the user changes the matching control, so there is no
 * OK or Apply step. The constructor builds the designer layout, fills the check boxes and combo
 * boxes with current values, and only then attaches the change handlers. Each combo box lists the
 * display-text keys of a lookup table and maps the committed choice back through that same table.
 * The RS-232 echogram and listen-only options ask for confirmation before they turn on, and
 * uncheck their box if the user refuses.
 */
using GALLAREN.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static GALLAREN.ProgramSettings;
using static GALLAREN.Utils.EchogramPalette;

namespace GALLAREN.Forms
{
    public class PreferencesWindow : Form
    {
        /// <summary>
        /// Display-text to enum lookups. The keys fill the combo boxes, and the same dictionaries
        /// turn a selected key back into a value, so editing a key changes both what is shown and
        /// what is matched.
        /// </summary>
        readonly Dictionary<string, DistanceUnits> DistanceUnitsOptions = new() { { "Meters", DistanceUnits.METERS }, { "Feet", DistanceUnits.FEET } };
        readonly Dictionary<string, TemperatureUnits> TemperatureUnitsOptions = new() { { "Celsius", TemperatureUnits.CELSIUS }, { "Fahrenheit", TemperatureUnits.FAHRENHEIT } };
        readonly Dictionary<string, PaletteID> EchogramPaletteOptions = new() { { "Sepia", PaletteID.SEPIA }, { "Sepia Inverted", PaletteID.SEPIA_INV }, { "Gray Scale", PaletteID.GRAY_SCALE } };
        private readonly App _app;



        private TableLayoutPanel Tabel;
        private GroupBox UIGroup;
        private GroupBox ConfigGroup;
        private TableLayoutPanel ConfigGroupTable;
        private CheckBox AutoSaveEnableCheckBox;
        private TableLayoutPanel UIGroupTable;
        private Label label1;
        private GroupBox EchogramGroup;
        private TableLayoutPanel EchogramGroupTable;
        private CheckBox DockEchogramCheckBox;
        private ComboBox EchogramPaletteComboBox;
        private Label label2;
        private ComboBox TemperatureUnitsComboBox;
        private Label label3;
        private ComboBox DistanceUnitsComboBox;
        private CheckBox RS232EchogramCheckBox;
        private GroupBox DiagnoticGroup;
        private TableLayoutPanel DiagnosticGroupTable;
        private CheckBox ListenOnlyEnableCheckBox;
        private RichTextBox RS232EchogramInfoTxt;
        private IContainer components = null;

        public PreferencesWindow(App app)
        {
            _app = app;
            // Must run first, because every control field is null until the designer method
            // creates it.
            InitializeComponent();


            // Each value is loaded before its handler is attached, so these assignments do not
            // fire the handlers. Otherwise setting the RS-232 or listen-only box to true here
            // would pop a confirmation dialog as the window opens.
            AutoSaveEnableCheckBox.Checked = AutoSaveEnabled;
            AutoSaveEnableCheckBox.CheckedChanged += AutoSaveEnableCheckBox_CheckedChanged;

            // set the ordering of the distance units option
            DistanceUnitsComboBox.Items.AddRange(DistanceUnitsOptions.Keys.ToArray());
            // If no pair matches the current unit, FirstOrDefault returns a default pair whose Key
            // is null, which leaves the box with no selection. SelectionChangeCommitted fires only
            // on user choices, not on this assignment.
            DistanceUnitsComboBox.SelectedItem = DistanceUnitsOptions.FirstOrDefault(x => x.Value == DistanceUnit).Key;
            DistanceUnitsComboBox.SelectionChangeCommitted += DistanceUnitsComboBox_SelectionChangeCommitted;


            // set the ordering of the temperature units option
            TemperatureUnitsComboBox.Items.AddRange(TemperatureUnitsOptions.Keys.ToArray());
            TemperatureUnitsComboBox.SelectedItem = TemperatureUnitsOptions.FirstOrDefault(x => x.Value == TemperatureUnit).Key;
            TemperatureUnitsComboBox.SelectionChangeCommitted += TempUnitsComboBox_SelectionChangeCommitted;


            RS232EchogramCheckBox.Checked = EchogramRS232Enabled;
            RS232EchogramCheckBox.CheckedChanged += RS232EchogramCheckBox_CheckedChanged;
            RS232EchogramInfoTxt.Text = GALLAREN.Utils.Dialog.RS232PreferenceInfo;


            // The box is the inverse of the popout flag: checked means docked, so the value is
            // negated both here and in the handler.
            DockEchogramCheckBox.Checked = !EchogramIsPopout;
            DockEchogramCheckBox.CheckedChanged += PopoutEchogramCheckBox_CheckedChanged;

            EchogramPaletteComboBox.Items.AddRange(EchogramPaletteOptions.Keys.ToArray());
            EchogramPaletteComboBox.SelectedItem = EchogramPaletteOptions.FirstOrDefault(x => x.Value == ProgramSettings.EchogramPalette).Key;
            EchogramPaletteComboBox.SelectionChangeCommitted += EchogramPaletteComboBox_SelectionChangeCommitted;

            ListenOnlyEnableCheckBox.Checked = ListenOnlyEnabled;
            ListenOnlyEnableCheckBox.CheckedChanged += ListenOnlyEnableCheckBox_checkedChanged;
            // Adds 150 pixels of height only when listen-only mode is already on at open. The
            // height is not changed again when the box is toggled later.
            if (ListenOnlyEnabled)
            {
                Height += 150;
            }

        }

        private void AutoSaveEnableCheckBox_CheckedChanged(object? sender, EventArgs e)
        {
            AutoSaveEnabled = AutoSaveEnableCheckBox.Checked;
        }

        private void DistanceUnitsComboBox_SelectionChangeCommitted(object? sender, EventArgs e)
        {
            // Both the pattern check and TryGetValue must pass. A null selection or a text missing
            // from the table leaves the setting unchanged.
            if (DistanceUnitsComboBox.SelectedItem is string key && DistanceUnitsOptions.TryGetValue(key, out var value))
            {
                DistanceUnit = value;
            }
        }
        private void TempUnitsComboBox_SelectionChangeCommitted(object? sender, EventArgs e)
        {
            if (TemperatureUnitsComboBox.SelectedItem is string key && TemperatureUnitsOptions.TryGetValue(key, out var value))
            {
                TemperatureUnit = value;
            }
        }
        private void RS232EchogramCheckBox_CheckedChanged(object? sender, EventArgs e)
        {
            if (RS232EchogramCheckBox.Checked)
            {
                // Cancel unchecks the box, which raises CheckedChanged again and runs the else
                // branch, so the setting ends false. The flag is set true only after OK.
                DialogResult result = MessageBox.Show(GALLAREN.Utils.Dialog.ConfirmEnableRS232Echogram, "NOTE",  MessageBoxButtons.OKCancel);
                if (result == DialogResult.OK)
                {
                    EchogramRS232Enabled = true;
                }
                else
                {
                    RS232EchogramCheckBox.Checked = false;
                }
            }
            else
            {
                EchogramRS232Enabled = false;
            }
        }
        private void PopoutEchogramCheckBox_CheckedChanged(object? sender, EventArgs e)
        {
            EchogramIsPopout = !DockEchogramCheckBox.Checked;
        }

        private void EchogramPaletteComboBox_SelectionChangeCommitted(object? sender, EventArgs e)
        {
            if (EchogramPaletteComboBox.SelectedItem is string key && EchogramPaletteOptions.TryGetValue(key, out var value))
            {
                ProgramSettings.EchogramPalette = value;
            }
        }

        private void ListenOnlyEnableCheckBox_checkedChanged(object? sender, EventArgs e)
        {
            if (ListenOnlyEnableCheckBox.Checked)
            {
                // Follows the same confirm-or-revert flow as the RS-232 box. Refusing unchecks the
                // box, which re-enters this handler and stores false.
                DialogResult result = MessageBox.Show(GALLAREN.Utils.Dialog.ConfirmListenOnly, "NOTE", MessageBoxButtons.OKCancel);
                if (result == DialogResult.OK)
                {
                    ListenOnlyEnabled = true;
                }
                else
                {
                    ListenOnlyEnableCheckBox.Checked = false;
                }
            }
            else
            {
                ListenOnlyEnabled = false;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit dispose call, then lets the base
            // form release its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Tabel = new TableLayoutPanel();
            DiagnoticGroup = new GroupBox();
            DiagnosticGroupTable = new TableLayoutPanel();
            ListenOnlyEnableCheckBox = new CheckBox();
            ConfigGroup = new GroupBox();
            ConfigGroupTable = new TableLayoutPanel();
            AutoSaveEnableCheckBox = new CheckBox();
            EchogramGroup = new GroupBox();
            EchogramGroupTable = new TableLayoutPanel();
            label2 = new Label();
            RS232EchogramCheckBox = new CheckBox();
            DockEchogramCheckBox = new CheckBox();
            EchogramPaletteComboBox = new ComboBox();
            RS232EchogramInfoTxt = new RichTextBox();
            UIGroup = new GroupBox();
            UIGroupTable = new TableLayoutPanel();
            label3 = new Label();
            label1 = new Label();
            DistanceUnitsComboBox = new ComboBox();
            TemperatureUnitsComboBox = new ComboBox();
            Tabel.SuspendLayout();
            DiagnoticGroup.SuspendLayout();
            DiagnosticGroupTable.SuspendLayout();
            ConfigGroup.SuspendLayout();
            ConfigGroupTable.SuspendLayout();
            EchogramGroup.SuspendLayout();
            EchogramGroupTable.SuspendLayout();
            UIGroup.SuspendLayout();
            UIGroupTable.SuspendLayout();
            SuspendLayout();
            // 
            // Tabel
            // 
            Tabel.AutoSize = true;
            Tabel.ColumnCount = 1;
            Tabel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            Tabel.Controls.Add(DiagnoticGroup, 0, 3);
            Tabel.Controls.Add(ConfigGroup, 0, 0);
            Tabel.Controls.Add(EchogramGroup, 0, 2);
            Tabel.Controls.Add(UIGroup, 0, 1);
            Tabel.Dock = DockStyle.Fill;
            Tabel.Location = new Point(0, 0);
            Tabel.Margin = new Padding(0);
            Tabel.Name = "Tabel";
            Tabel.Padding = new Padding(16);
            Tabel.RowCount = 4;
            Tabel.RowStyles.Add(new RowStyle());
            Tabel.RowStyles.Add(new RowStyle());
            Tabel.RowStyles.Add(new RowStyle());
            Tabel.RowStyles.Add(new RowStyle(SizeType.Absolute, 100F));
            Tabel.Size = new Size(692, 718);
            Tabel.TabIndex = 0;
            // 
            // DiagnoticGroup
            // 
            DiagnoticGroup.AutoSize = true;
            DiagnoticGroup.Controls.Add(DiagnosticGroupTable);
            DiagnoticGroup.Dock = DockStyle.Top;
            DiagnoticGroup.Location = new Point(16, 719);
            DiagnoticGroup.Margin = new Padding(0, 0, 0, 16);
            DiagnoticGroup.Name = "DiagnoticGroup";
            DiagnoticGroup.Padding = new Padding(16);
            DiagnoticGroup.Size = new Size(660, 84);
            DiagnoticGroup.TabIndex = 3;
            DiagnoticGroup.TabStop = false;
            DiagnoticGroup.Text = "Diagnostics";
            // 
            // DiagnosticGroupTable
            // 
            DiagnosticGroupTable.AutoSize = true;
            DiagnosticGroupTable.ColumnCount = 2;
            DiagnosticGroupTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            DiagnosticGroupTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            DiagnosticGroupTable.Controls.Add(ListenOnlyEnableCheckBox, 0, 0);
            DiagnosticGroupTable.Dock = DockStyle.Top;
            DiagnosticGroupTable.Location = new Point(16, 43);
            DiagnosticGroupTable.Margin = new Padding(0);
            DiagnosticGroupTable.Name = "DiagnosticGroupTable";
            DiagnosticGroupTable.RowCount = 3;
            DiagnosticGroupTable.RowStyles.Add(new RowStyle());
            DiagnosticGroupTable.RowStyles.Add(new RowStyle());
            DiagnosticGroupTable.RowStyles.Add(new RowStyle());
            DiagnosticGroupTable.Size = new Size(628, 25);
            DiagnosticGroupTable.TabIndex = 1;
            // 
            // ListenOnlyEnableCheckBox
            // 
            ListenOnlyEnableCheckBox.AutoSize = true;
            DiagnosticGroupTable.SetColumnSpan(ListenOnlyEnableCheckBox, 2);
            ListenOnlyEnableCheckBox.Dock = DockStyle.Fill;
            ListenOnlyEnableCheckBox.Location = new Point(0, 0);
            ListenOnlyEnableCheckBox.Margin = new Padding(0);
            ListenOnlyEnableCheckBox.Name = "ListenOnlyEnableCheckBox";
            ListenOnlyEnableCheckBox.Size = new Size(628, 32);
            ListenOnlyEnableCheckBox.TabIndex = 6;
            ListenOnlyEnableCheckBox.Text = "Listen only mode";
            ListenOnlyEnableCheckBox.UseVisualStyleBackColor = true;
            // 
            // ConfigGroup
            // 
            ConfigGroup.AutoSize = true;
            ConfigGroup.Controls.Add(ConfigGroupTable);
            ConfigGroup.Dock = DockStyle.Top;
            ConfigGroup.Location = new Point(16, 16);
            ConfigGroup.Margin = new Padding(0, 0, 0, 16);
            ConfigGroup.Name = "ConfigGroup";
            ConfigGroup.Padding = new Padding(16);
            ConfigGroup.Size = new Size(660, 91);
            ConfigGroup.TabIndex = 0;
            ConfigGroup.TabStop = false;
            ConfigGroup.Text = "Configuration";
            // 
            // ConfigGroupTable
            // 
            ConfigGroupTable.AutoSize = true;
            ConfigGroupTable.ColumnCount = 2;
            ConfigGroupTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            ConfigGroupTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            ConfigGroupTable.Controls.Add(AutoSaveEnableCheckBox, 0, 0);
            ConfigGroupTable.Dock = DockStyle.Top;
            ConfigGroupTable.Location = new Point(16, 43);
            ConfigGroupTable.Margin = new Padding(0);
            ConfigGroupTable.Name = "ConfigGroupTable";
            ConfigGroupTable.RowCount = 2;
            ConfigGroupTable.RowStyles.Add(new RowStyle());
            ConfigGroupTable.RowStyles.Add(new RowStyle());
            ConfigGroupTable.Size = new Size(628, 32);
            ConfigGroupTable.TabIndex = 0;
            // 
            // AutoSaveEnableCheckBox
            // 
            AutoSaveEnableCheckBox.AutoSize = true;
            ConfigGroupTable.SetColumnSpan(AutoSaveEnableCheckBox, 2);
            AutoSaveEnableCheckBox.Dock = DockStyle.Fill;
            AutoSaveEnableCheckBox.Location = new Point(0, 0);
            AutoSaveEnableCheckBox.Margin = new Padding(0);
            AutoSaveEnableCheckBox.Name = "AutoSaveEnableCheckBox";
            AutoSaveEnableCheckBox.Size = new Size(628, 32);
            AutoSaveEnableCheckBox.TabIndex = 1;
            AutoSaveEnableCheckBox.Text = "Auto save settings";
            AutoSaveEnableCheckBox.UseVisualStyleBackColor = true;
            // 
            // EchogramGroup
            // 
            EchogramGroup.AutoSize = true;
            EchogramGroup.Controls.Add(EchogramGroupTable);
            EchogramGroup.Dock = DockStyle.Top;
            EchogramGroup.Location = new Point(16, 286);
            EchogramGroup.Margin = new Padding(0, 0, 0, 16);
            EchogramGroup.Name = "EchogramGroup";
            EchogramGroup.Padding = new Padding(16);
            EchogramGroup.Size = new Size(660, 417);
            EchogramGroup.TabIndex = 2;
            EchogramGroup.TabStop = false;
            EchogramGroup.Text = "Echogram";
            // 
            // EchogramGroupTable
            // 
            EchogramGroupTable.AutoSize = true;
            EchogramGroupTable.ColumnCount = 2;
            EchogramGroupTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            EchogramGroupTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            EchogramGroupTable.Controls.Add(label2, 0, 3);
            EchogramGroupTable.Controls.Add(RS232EchogramCheckBox, 0, 0);
            EchogramGroupTable.Controls.Add(DockEchogramCheckBox, 0, 2);
            EchogramGroupTable.Controls.Add(EchogramPaletteComboBox, 1, 3);
            EchogramGroupTable.Controls.Add(RS232EchogramInfoTxt, 0, 1);
            EchogramGroupTable.Dock = DockStyle.Top;
            EchogramGroupTable.Location = new Point(16, 43);
            EchogramGroupTable.Margin = new Padding(0);
            EchogramGroupTable.Name = "EchogramGroupTable";
            EchogramGroupTable.RowCount = 4;
            EchogramGroupTable.RowStyles.Add(new RowStyle());
            EchogramGroupTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 250F));
            EchogramGroupTable.RowStyles.Add(new RowStyle());
            EchogramGroupTable.RowStyles.Add(new RowStyle());
            EchogramGroupTable.Size = new Size(628, 358);
            EchogramGroupTable.TabIndex = 1;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Dock = DockStyle.Fill;
            label2.Location = new Point(0, 314);
            label2.Margin = new Padding(0);
            label2.Name = "label2";
            label2.Size = new Size(314, 44);
            label2.TabIndex = 4;
            label2.Text = "Color Palette:";
            label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // RS232EchogramCheckBox
            // 
            RS232EchogramCheckBox.AutoSize = true;
            EchogramGroupTable.SetColumnSpan(RS232EchogramCheckBox, 2);
            RS232EchogramCheckBox.Dock = DockStyle.Fill;
            RS232EchogramCheckBox.Location = new Point(0, 0);
            RS232EchogramCheckBox.Margin = new Padding(0);
            RS232EchogramCheckBox.Name = "RS232EchogramCheckBox";
            RS232EchogramCheckBox.Size = new Size(628, 32);
            RS232EchogramCheckBox.TabIndex = 6;
            RS232EchogramCheckBox.Text = "Enable RS-232 echogram";
            RS232EchogramCheckBox.UseVisualStyleBackColor = true;
            // 
            // DockEchogramCheckBox
            // 
            DockEchogramCheckBox.AutoSize = true;
            EchogramGroupTable.SetColumnSpan(DockEchogramCheckBox, 2);
            DockEchogramCheckBox.Dock = DockStyle.Fill;
            DockEchogramCheckBox.Location = new Point(0, 282);
            DockEchogramCheckBox.Margin = new Padding(0);
            DockEchogramCheckBox.Name = "DockEchogramCheckBox";
            DockEchogramCheckBox.Size = new Size(628, 32);
            DockEchogramCheckBox.TabIndex = 2;
            DockEchogramCheckBox.Text = "Dock echogram to main window";
            DockEchogramCheckBox.UseVisualStyleBackColor = true;
            // 
            // EchogramPaletteComboBox
            // 
            EchogramPaletteComboBox.Dock = DockStyle.Fill;
            EchogramPaletteComboBox.FormattingEnabled = true;
            EchogramPaletteComboBox.Location = new Point(314, 314);
            EchogramPaletteComboBox.Margin = new Padding(0, 0, 0, 8);
            EchogramPaletteComboBox.Name = "EchogramPaletteComboBox";
            EchogramPaletteComboBox.Size = new Size(314, 36);
            EchogramPaletteComboBox.TabIndex = 5;
            // 
            // RS232EchogramInfoTxt
            // 
            RS232EchogramInfoTxt.BackColor = Color.White;
            RS232EchogramInfoTxt.BorderStyle = BorderStyle.None;
            EchogramGroupTable.SetColumnSpan(RS232EchogramInfoTxt, 2);
            RS232EchogramInfoTxt.Dock = DockStyle.Fill;
            RS232EchogramInfoTxt.Location = new Point(16, 37);
            RS232EchogramInfoTxt.Margin = new Padding(16, 5, 16, 16);
            RS232EchogramInfoTxt.Name = "RS232EchogramInfoTxt";
            RS232EchogramInfoTxt.ReadOnly = true;
            RS232EchogramInfoTxt.Size = new Size(596, 229);
            RS232EchogramInfoTxt.TabIndex = 7;
            RS232EchogramInfoTxt.Text = "";
            // 
            // UIGroup
            // 
            UIGroup.AutoSize = true;
            UIGroup.Controls.Add(UIGroupTable);
            UIGroup.Dock = DockStyle.Top;
            UIGroup.Location = new Point(16, 123);
            UIGroup.Margin = new Padding(0, 0, 0, 16);
            UIGroup.Name = "UIGroup";
            UIGroup.Padding = new Padding(16);
            UIGroup.Size = new Size(660, 147);
            UIGroup.TabIndex = 1;
            UIGroup.TabStop = false;
            UIGroup.Text = "User Interface";
            // 
            // UIGroupTable
            // 
            UIGroupTable.AutoSize = true;
            UIGroupTable.ColumnCount = 2;
            UIGroupTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            UIGroupTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            UIGroupTable.Controls.Add(label3, 0, 0);
            UIGroupTable.Controls.Add(label1, 0, 1);
            UIGroupTable.Controls.Add(DistanceUnitsComboBox, 1, 0);
            UIGroupTable.Controls.Add(TemperatureUnitsComboBox, 1, 1);
            UIGroupTable.Dock = DockStyle.Top;
            UIGroupTable.Location = new Point(16, 43);
            UIGroupTable.Margin = new Padding(0);
            UIGroupTable.Name = "UIGroupTable";
            UIGroupTable.RowCount = 2;
            UIGroupTable.RowStyles.Add(new RowStyle());
            UIGroupTable.RowStyles.Add(new RowStyle());
            UIGroupTable.Size = new Size(628, 88);
            UIGroupTable.TabIndex = 1;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Dock = DockStyle.Fill;
            label3.Location = new Point(0, 0);
            label3.Margin = new Padding(0);
            label3.Name = "label3";
            label3.Size = new Size(314, 44);
            label3.TabIndex = 7;
            label3.Text = "Distance Units:";
            label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = DockStyle.Fill;
            label1.Location = new Point(0, 44);
            label1.Margin = new Padding(0);
            label1.Name = "label1";
            label1.Size = new Size(314, 44);
            label1.TabIndex = 4;
            label1.Text = "Temperature Units:";
            label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // DistanceUnitsComboBox
            // 
            DistanceUnitsComboBox.Dock = DockStyle.Fill;
            DistanceUnitsComboBox.FormattingEnabled = true;
            DistanceUnitsComboBox.Location = new Point(314, 0);
            DistanceUnitsComboBox.Margin = new Padding(0, 0, 0, 8);
            DistanceUnitsComboBox.Name = "DistanceUnitsComboBox";
            DistanceUnitsComboBox.Size = new Size(314, 36);
            DistanceUnitsComboBox.TabIndex = 8;
            // 
            // TemperatureUnitsComboBox
            // 
            TemperatureUnitsComboBox.Dock = DockStyle.Fill;
            TemperatureUnitsComboBox.FormattingEnabled = true;
            TemperatureUnitsComboBox.Location = new Point(314, 44);
            TemperatureUnitsComboBox.Margin = new Padding(0, 0, 0, 8);
            TemperatureUnitsComboBox.Name = "TemperatureUnitsComboBox";
            TemperatureUnitsComboBox.Size = new Size(314, 36);
            TemperatureUnitsComboBox.TabIndex = 6;
            // 
            // PreferencesWindow
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.White;
            ClientSize = new Size(692, 718);
            Controls.Add(Tabel);
            Font = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
            Name = "PreferencesWindow";
            Text = "CEE-LINE Connect 3 Preferences";
            Tabel.ResumeLayout(false);
            Tabel.PerformLayout();
            DiagnoticGroup.ResumeLayout(false);
            DiagnoticGroup.PerformLayout();
            DiagnosticGroupTable.ResumeLayout(false);
            DiagnosticGroupTable.PerformLayout();
            ConfigGroup.ResumeLayout(false);
            ConfigGroup.PerformLayout();
            ConfigGroupTable.ResumeLayout(false);
            ConfigGroupTable.PerformLayout();
            EchogramGroup.ResumeLayout(false);
            EchogramGroup.PerformLayout();
            EchogramGroupTable.ResumeLayout(false);
            EchogramGroupTable.PerformLayout();
            UIGroup.ResumeLayout(false);
            UIGroup.PerformLayout();
            UIGroupTable.ResumeLayout(false);
            UIGroupTable.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
