/*
 * Keeps one drop-down list in step with the RS232EchogramMode setting and writes the user's pick
 * back to it. The list shows the keys of the setting's Options, while the setting holds the
 * matching int values, so each direction looks the pair up in Options. The constructor fills the
 * list first and then subscribes to three events of the setting and to InitialisedChanged of the
 * whole settings set. Each handler passes its work through InvokeIfRequired, because it changes
 * controls, and then refreshes the option list, the selection or the enabled state.
 */
using GALLAREN.Settings;
using GALLAREN.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GALLAREN.Forms
{
    /// <summary>
    /// Advanced device settings: the device's own RS-232 echogram mode. A selection sets the
    /// setting's Value, and the setting's commit timer then makes App send it.
    /// </summary>
    public class AdvancedWindow : Form
    {
        private readonly App _app;
        private readonly Setting<int> _setting;

        private TableLayoutPanel Tabel;
        private GroupBox EchogramGroup;
        private TableLayoutPanel EchogramGroupTable;
        private Label label1;
        private ComboBox RS232EchogramModeComboBox;
        private RichTextBox RS232EchogramInfoTxt;
        private IContainer components = null;

        public AdvancedWindow(App app)
        {
            _app = app;
            // The handlers and the FormClosed unsubscribe both use this one object, so each += is
            // undone on the same setting.
            _setting = app.Settings.Common.RS232EchogramMode;
            InitializeComponent();

            RS232EchogramInfoTxt.Text = Dialog.RS232AdvancedInfo;

            // The list is filled and enabled before any event is attached, so the window shows the
            // current state even if no event fires later.
            FillOptions();
            UpdateEnabled();

            _setting.Initialised += OnSetting_Initialised;
            _setting.ValueChanged += OnSetting_ValueChanged;
            _setting.EmptyChanged += OnSetting_EmptyChanged;
            _app.Settings.InitialisedChanged += OnSettings_InitialisedChanged;
            // SelectionChangeCommitted fires only on a user's choice, not when SelectedItem is set
            // in code, so SelectValue never writes back to the setting.
            RS232EchogramModeComboBox.SelectionChangeCommitted += RS232EchogramModeComboBox_SelectionChangeCommitted;

            // Each click of the Advanced button makes a new window, so this one lets go of the
            // settings when it closes.
            FormClosed += (s, e) =>
            {
                _setting.Initialised -= OnSetting_Initialised;
                _setting.ValueChanged -= OnSetting_ValueChanged;
                _setting.EmptyChanged -= OnSetting_EmptyChanged;
                _app.Settings.InitialisedChanged -= OnSettings_InitialisedChanged;
            };
        }

        private void OnSetting_Initialised(AppliedValue setting)
        {
            this.InvokeIfRequired(FillOptions);
        }

        private void OnSetting_ValueChanged(TrackedValue setting, object value)
        {
            this.InvokeIfRequired(SelectValue);
        }

        private void OnSetting_EmptyChanged(TrackedValue setting, bool empty)
        {
            this.InvokeIfRequired(UpdateEnabled);
        }

        private void OnSettings_InitialisedChanged(bool initialised)
        {
            this.InvokeIfRequired(UpdateEnabled);
        }

        /// <summary>
        /// Rebuilds the list from the setting's options and selects the current value.
        /// </summary>
        private void FillOptions()
        {
            RS232EchogramModeComboBox.Items.Clear();
            RS232EchogramModeComboBox.Items.AddRange(_setting.Options.Keys.ToArray());
            SelectValue();
            UpdateEnabled();
        }

        /// <summary>
        /// This is a reverse lookup from value to key: if two keys share the current value, the
        /// first one in Options is shown.
        /// </summary>
        private void SelectValue()
        {
            // A value with no option leaves nothing selected.
            RS232EchogramModeComboBox.SelectedItem = _setting.Options.FirstOrDefault(x => x.Value == _setting.Value).Key;
        }

        private void UpdateEnabled()
        {
            // Both an empty setting and a settings set that is not yet initialised disable the
            // list, so EmptyChanged and InitialisedChanged both lead here.
            RS232EchogramModeComboBox.Enabled = !_setting.Empty && _app.Settings.Initialised;
        }

        private void RS232EchogramModeComboBox_SelectionChangeCommitted(object? sender, EventArgs e)
        {
            // The item is the option key; if the key is no longer in Options, the setting keeps
            // its old value.
            if (RS232EchogramModeComboBox.SelectedItem is string key && _setting.Options.TryGetValue(key, out int value))
            {
                _setting.Value = value;
            }
        }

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Tabel = new TableLayoutPanel();
            EchogramGroup = new GroupBox();
            EchogramGroupTable = new TableLayoutPanel();
            label1 = new Label();
            RS232EchogramModeComboBox = new ComboBox();
            RS232EchogramInfoTxt = new RichTextBox();
            Tabel.SuspendLayout();
            EchogramGroup.SuspendLayout();
            EchogramGroupTable.SuspendLayout();
            SuspendLayout();
            // 
            // Tabel
            // 
            Tabel.AutoSize = true;
            Tabel.ColumnCount = 1;
            Tabel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            Tabel.Controls.Add(EchogramGroup, 0, 0);
            Tabel.Dock = DockStyle.Fill;
            Tabel.Location = new Point(0, 0);
            Tabel.Margin = new Padding(0);
            Tabel.Name = "Tabel";
            Tabel.Padding = new Padding(16);
            Tabel.RowCount = 1;
            Tabel.RowStyles.Add(new RowStyle());
            Tabel.Size = new Size(692, 420);
            Tabel.TabIndex = 0;
            // 
            // EchogramGroup
            // 
            EchogramGroup.AutoSize = true;
            EchogramGroup.Controls.Add(EchogramGroupTable);
            EchogramGroup.Dock = DockStyle.Top;
            EchogramGroup.Location = new Point(16, 16);
            EchogramGroup.Margin = new Padding(0, 0, 0, 16);
            EchogramGroup.Name = "EchogramGroup";
            EchogramGroup.Padding = new Padding(16);
            EchogramGroup.Size = new Size(660, 370);
            EchogramGroup.TabIndex = 0;
            EchogramGroup.TabStop = false;
            EchogramGroup.Text = "RS-232 Echogram";
            // 
            // EchogramGroupTable
            // 
            EchogramGroupTable.AutoSize = true;
            EchogramGroupTable.ColumnCount = 2;
            EchogramGroupTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            EchogramGroupTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            EchogramGroupTable.Controls.Add(label1, 0, 0);
            EchogramGroupTable.Controls.Add(RS232EchogramModeComboBox, 1, 0);
            EchogramGroupTable.Controls.Add(RS232EchogramInfoTxt, 0, 1);
            EchogramGroupTable.Dock = DockStyle.Top;
            EchogramGroupTable.Location = new Point(16, 43);
            EchogramGroupTable.Margin = new Padding(0);
            EchogramGroupTable.Name = "EchogramGroupTable";
            EchogramGroupTable.RowCount = 2;
            EchogramGroupTable.RowStyles.Add(new RowStyle());
            EchogramGroupTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 250F));
            EchogramGroupTable.Size = new Size(628, 311);
            EchogramGroupTable.TabIndex = 1;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = DockStyle.Fill;
            label1.Location = new Point(0, 0);
            label1.Margin = new Padding(0);
            label1.Name = "label1";
            label1.Size = new Size(314, 44);
            label1.TabIndex = 0;
            label1.Text = "Device RS-232 Echogram:";
            label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // RS232EchogramModeComboBox
            // 
            RS232EchogramModeComboBox.Dock = DockStyle.Fill;
            RS232EchogramModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            RS232EchogramModeComboBox.FormattingEnabled = true;
            RS232EchogramModeComboBox.Location = new Point(314, 0);
            RS232EchogramModeComboBox.Margin = new Padding(0, 0, 0, 8);
            RS232EchogramModeComboBox.Name = "RS232EchogramModeComboBox";
            RS232EchogramModeComboBox.Size = new Size(314, 36);
            RS232EchogramModeComboBox.TabIndex = 1;
            // 
            // RS232EchogramInfoTxt
            // 
            RS232EchogramInfoTxt.BackColor = Color.White;
            RS232EchogramInfoTxt.BorderStyle = BorderStyle.None;
            EchogramGroupTable.SetColumnSpan(RS232EchogramInfoTxt, 2);
            RS232EchogramInfoTxt.Dock = DockStyle.Fill;
            RS232EchogramInfoTxt.Location = new Point(16, 49);
            RS232EchogramInfoTxt.Margin = new Padding(16, 5, 16, 16);
            RS232EchogramInfoTxt.Name = "RS232EchogramInfoTxt";
            RS232EchogramInfoTxt.ReadOnly = true;
            RS232EchogramInfoTxt.Size = new Size(596, 229);
            RS232EchogramInfoTxt.TabIndex = 2;
            RS232EchogramInfoTxt.Text = "";
            // 
            // AdvancedWindow
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.White;
            ClientSize = new Size(692, 420);
            Controls.Add(Tabel);
            Font = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
            Name = "AdvancedWindow";
            Text = "Advanced";
            Tabel.ResumeLayout(false);
            Tabel.PerformLayout();
            EchogramGroup.ResumeLayout(false);
            EchogramGroup.PerformLayout();
            EchogramGroupTable.ResumeLayout(false);
            EchogramGroupTable.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
