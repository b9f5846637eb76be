/*
 * Connects the window's controls to App. The connection bar calls App.Comm to connect or
 * disconnect and follows its ConnectionChanged event. Each live reading is a label bound to a
 * TrackedValue of App.Settings.Data, redrawn when that value changes, empties, or the display
 * units change. MessageLog entries are added to the side log as MessageControls. The echogram page
 * moves between its tab and an owned Form as the EchogramIsPopout preference changes, and the
 * _echogramPopout field records which of the two holds it. Dispose removes the subscriptions to
 * program-wide events.
 */
using GALLAREN.Communication;
using GALLAREN.Forms.Controls;
using GALLAREN.Settings;
using GALLAREN.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GALLAREN.Forms
{
    /// <summary>
    /// The program's window: the Configuration, Echogram and Info pages on tabs, the Settings menu,
    /// the connection bar, the live readings and the message log. The echogram page moves to a
    /// popout window while ProgramSettings.EchogramIsPopout is set.
    /// </summary>
    public class MainWindow : Form
    {
        /// <summary>
        /// The text a reading shows from creation until its value is first set, and again whenever
        /// the value becomes empty.
        /// </summary>
        private const string NOT_AVAILABLE = "- - -";
        /// <summary>
        /// The first baud entry; choosing it means AutoConnect instead of Connect with a fixed
        /// rate.
        /// </summary>
        private const string AUTO_BAUD = "Auto";

        private readonly App _app;

        public readonly ConfigurationPage ConfigurationPage;
        public readonly EchogramPage EchogramPage;
        public readonly InfoPage InfoPage;

        /// <summary>
        /// Each reading's label with the text it shows while the reading has a value.
        /// </summary>
        private readonly List<(TrackedValue Data, Label Label, Func<string> Format)> _readings = new();

        /// <summary>
        /// Not null exactly while EchogramPage sits in the popout. DockEchogram clears it before
        /// the form closes, so the popout's own FormClosing handler can tell a programmatic close
        /// from a user's close.
        /// </summary>
        private Form? _echogramPopout;

        private MenuStrip MenuBar;
        private ToolStripMenuItem SettingsMenu;
        private ToolStripMenuItem PreferencesMenuItem;
        private TableLayoutPanel ConnectionBar;
        private ComboBox PortComboBox;
        private ComboBox BaudComboBox;
        private Button ConnectBtn;
        private TabControl Tabs;
        private TabPage ConfigurationTab;
        private TabPage EchogramTab;
        private TabPage InfoTab;
        private Panel SidePanel;
        private TableLayoutPanel ReadingsTable;
        private FlowLayoutPanel LogPanel;
        private IContainer components = null;

        public MainWindow(App app)
        {
            _app = app;
            InitializeComponent();

            ConfigurationPage = new ConfigurationPage(_app);
            ConfigurationTab.Controls.Add(ConfigurationPage);
            EchogramPage = new EchogramPage(_app);
            EchogramTab.Controls.Add(EchogramPage);
            InfoPage = new InfoPage(_app);
            InfoTab.Controls.Add(InfoPage);

            // Every resize of the tab area re-lays out all three pages, including tab pages that
            // are not showing.
            Tabs.Resize += (s, e) => UpdatePagesLayout();
            UpdatePagesLayout();

            PreferencesMenuItem.Click += OnPreferencesMenuItem_Click;

            // connection bar
            PortComboBox.DropDown += (s, e) => FillPorts();
            FillPorts();
            BaudComboBox.Items.Add(AUTO_BAUD);
            // The rates are stored as strings, so the items compare equal to AUTO_BAUD's type, and
            // OnConnectBtn_Click turns them back into numbers with int.Parse.
            BaudComboBox.Items.AddRange(_app.Comm.BAUDRATES.Select(b => (object)b.ToString()).ToArray());
            // Index 0 is AUTO_BAUD, so a new window starts in auto-baud mode.
            BaudComboBox.SelectedIndex = 0;
            ConnectBtn.Click += OnConnectBtn_Click;
            _app.Comm.ConnectionChanged += OnComm_ConnectionChanged;

            // live readings
            var data = _app.Settings.Data;
            // Each format lambda reads Value again when it runs, so a redraw after a unit change
            // uses the latest value and the new unit.
            AddReading("HF Depth:", data.HFDepth_mm, () => FormatDepth(_app.Settings.Data.HFDepth_mm.Value));
            AddReading("LF Depth:", data.LFDepth_mm, () => FormatDepth(_app.Settings.Data.LFDepth_mm.Value));
            AddReading("Board Temp:", data.Temperature_K, () => FormatTemperature(_app.Settings.Data.Temperature_K.Value));
            AddReading("Supply:", data.SupplyVoltage_V, () => $"{_app.Settings.Data.SupplyVoltage_V.Value:0.00} V");
            AddReading("Ping Rate:", data.ActualPingRate_Hz, () => $"{_app.Settings.Data.ActualPingRate_Hz.Value:0.0} Hz");
            AddReading("Run Time:", data.TotalRuntime_s, () => FormatRunTime(_app.Settings.Data.TotalRuntime_s.Value));
            AddReading("Power:", data.PowerStatus, FormatPowerStatus);
            // A unit change redraws every reading, not only depth and temperature, since all
            // readings share one list.
            ProgramSettings.DistanceUnitChanged += OnProgramSettings_UnitChanged;
            ProgramSettings.TemperatureUnitChanged += OnProgramSettings_UnitChanged;

            // message log
            MessageLog.NewMessage += OnMessageLog_NewMessage;
            LogPanel.Resize += (s, e) =>
            {
                foreach (MessageControl message in LogPanel.Controls)
                    FitMessage(message);
            };

            // echogram popout
            ProgramSettings.EchogramIsPopoutChanged += OnProgramSettings_EchogramIsPopoutChanged;
            // Applies the saved preference at start-up, before any change event can arrive.
            SetEchogramPopout(ProgramSettings.EchogramIsPopout);
            // Under Mono an owned popout gets no FormClosing when this window closes.
            FormClosing += (s, e) => ProgramSettings.SaveEchogramPopoutSettings(_echogramPopout);
        }

        #region Pages and menu

        private void UpdatePagesLayout()
        {
            // The page area as it is now: under Mono a tab page that is not showing keeps a stale size.
            Size size = Tabs.DisplayRectangle.Size;
            // The configuration page scrolls vertically, so its width leaves room for the bar.
            ConfigurationPage.UpdateLayout(size.Width - ConfigurationTab.Padding.Horizontal - SystemInformation.VerticalScrollBarWidth);
            // While the echogram is popped out, its size comes from the popout's Layout handler
            // instead.
            if (_echogramPopout == null)
                EchogramPage.SetLayout(size.Width, size.Height);
            InfoPage.SetLayout(size.Width, size.Height);
        }

        private void OnPreferencesMenuItem_Click(object? sender, EventArgs e)
        {
            using PreferencesWindow preferences = new PreferencesWindow(_app);
            // The dialog opens centred on this window, and the using statement disposes of it once
            // the modal dialog returns.
            preferences.StartPosition = FormStartPosition.Manual;
            preferences.Location = ControlHelper.CentreChildWindow(this, preferences);
            preferences.ShowDialog(this);
        }

        #endregion

        #region Connection bar

        private void FillPorts()
        {
            object? selected = PortComboBox.SelectedItem;
            PortComboBox.Items.Clear();
            PortComboBox.Items.AddRange(SerialHelpers.GetAllPortDisplayNames().ToArray());
            // The earlier choice stays chosen while its port is still listed.
            PortComboBox.SelectedItem = selected;
            // This falls back to the first port when the earlier one has gone or none was chosen;
            // an empty port list leaves nothing selected.
            if (PortComboBox.SelectedIndex < 0 && PortComboBox.Items.Count > 0)
                PortComboBox.SelectedIndex = 0;
        }

        private void OnConnectBtn_Click(object? sender, EventArgs e)
        {
            // The same button disconnects while connected, and the connection controls stay
            // disabled until ConnectionChanged reports the link is gone.
            if (_app.Comm.IsConnected)
            {
                _app.Comm.Disconnect();
                return;
            }

            // Nothing happens when no port is chosen or no port name can be taken from the
            // displayed entry.
            if (PortComboBox.SelectedItem is not string entry || SerialHelpers.ExtractPortName(entry) is not string port)
                return;

            // A fixed rate connects directly. Auto-baud in listen-only mode only shows a notice
            // and returns without connecting.
            if (BaudComboBox.SelectedItem is string baud && baud != AUTO_BAUD)
            {
                _app.Comm.Connect(port, int.Parse(baud));
            }
            else if (ProgramSettings.ListenOnlyEnabled)
            {
                MessageBox.Show(Dialog.AutoBaudNotAvailable, "INFO");
                return;
            }
            else
            {
                _app.Comm.AutoConnect(port);
            }

            // Only the fixed-rate path reaches this line in listen-only mode, because that mode's
            // auto-baud branch has already returned.
            if (ProgramSettings.ListenOnlyEnabled)
                MessageBox.Show(Dialog.ListenOnlyModeEnabled, "INFO");
        }

        private void OnComm_ConnectionChanged(bool connected)
        {
            this.InvokeIfRequired(() =>
            {
                // The port and the rate can't be changed while a link is open.
                ConnectBtn.Text = connected ? "Disconnect" : "Connect";
                PortComboBox.Enabled = !connected;
                BaudComboBox.Enabled = !connected;
            });
        }

        #endregion

        #region Live readings

        /// <summary>
        /// The row index is the count of readings before this one is added, so rows follow call
        /// order: the third call fills row 2.
        /// </summary>
        private void AddReading(string name, TrackedValue data, Func<string> format)
        {
            Label valueLabel = new Label { AutoSize = true, Dock = DockStyle.Fill, Text = NOT_AVAILABLE, TextAlign = ContentAlignment.MiddleRight };
            ReadingsTable.RowStyles.Add(new RowStyle());
            ReadingsTable.Controls.Add(new Label { AutoSize = true, Dock = DockStyle.Fill, Text = name, TextAlign = ContentAlignment.MiddleLeft }, 0, _readings.Count);
            ReadingsTable.Controls.Add(valueLabel, 1, _readings.Count);
            _readings.Add((data, valueLabel, format));

            // Both events redraw the label, so a value that becomes empty shows NOT_AVAILABLE
            // again.
            data.ValueChanged += (s, v) => this.InvokeIfRequired(() => ShowReading(data, valueLabel, format));
            data.EmptyChanged += (s, empty) => this.InvokeIfRequired(() => ShowReading(data, valueLabel, format));
        }

        private static void ShowReading(TrackedValue data, Label label, Func<string> format)
        {
            label.Text = data.Empty ? NOT_AVAILABLE : format();
        }

        /// <summary>
        /// This handler is generic in the unit type, so one method can subscribe to both
        /// unit-change events.
        /// </summary>
        private void OnProgramSettings_UnitChanged<T>(T unit)
        {
            this.InvokeIfRequired(() =>
            {
                foreach (var reading in _readings)
                    ShowReading(reading.Data, reading.Label, reading.Format);
            });
        }

        /// <summary>
        /// For example, 12340 mm becomes 12.34, shown as "12.34 m" in metres or converted first
        /// when the unit is feet.
        /// </summary>
        private static string FormatDepth(int depth_mm)
        {
            double metres = depth_mm * 0.001;
            if (ProgramSettings.DistanceUnit == ProgramSettings.DistanceUnits.FEET)
                return $"{DataHelper.Metres_To_Feet(metres, 0.01, 2):0.00} ft";
            return $"{metres:0.00} m";
        }

        private static string FormatTemperature(double kelvin)
        {
            if (ProgramSettings.TemperatureUnit == ProgramSettings.TemperatureUnits.FAHRENHEIT)
                return $"{DataHelper.Kelvin_To_Fahrenheit(kelvin, 0, 1):0.0} °F";
            return $"{DataHelper.Kelvin_To_Celcius(kelvin, 0, 1):0.0} °C";
        }

        /// <summary>
        /// Hours come from TotalHours and so are not capped at 24: 90061 s gives "25h 01m 01s".
        /// </summary>
        private static string FormatRunTime(int seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            return $"{(int)time.TotalHours}h {time.Minutes:00}m {time.Seconds:00}s";
        }

        private string FormatPowerStatus()
        {
            // The link type comes from IsUSBDevice and the OK or Fault text from the PowerOK flag
            // of the current PowerStatus value.
            string link = _app.Settings.IsUSBDevice() ? "USB" : "RS-232";
            return (Protocol.GetPowerFlags(_app.Settings.Data.PowerStatus.Value).PowerOK ? "OK" : "Fault") + " (" + link + ")";
        }

        #endregion

        #region Message log

        private void OnMessageLog_NewMessage(MessageLog.Level level, string message)
        {
            this.InvokeIfRequired(() =>
            {
                MessageControl messageControl = new MessageControl(level, message);
                LogPanel.Controls.Add(messageControl);
                FitMessage(messageControl);
                // Each message becomes a new control at the bottom, and the log scrolls to it.
                LogPanel.ScrollControlIntoView(messageControl);
            });
        }

        private void FitMessage(MessageControl message)
        {
            // The width is capped at the panel's client width minus a scroll bar, so text wraps; a
            // height of 0 sets no height limit.
            message.MaximumSize = new Size(LogPanel.ClientSize.Width - SystemInformation.VerticalScrollBarWidth, 0);
            message.UpdateSize();
        }

        #endregion

        #region Echogram popout

        private void OnProgramSettings_EchogramIsPopoutChanged(bool popout)
        {
            this.InvokeIfRequired(() => SetEchogramPopout(popout));
        }

        private void SetEchogramPopout(bool popout)
        {
            // Both branches check the field, so a call that matches the current state does
            // nothing.
            if (popout && _echogramPopout == null)
            {
                // As an owned form, the popout stays above this window and closes with it.
                Form echogramPopout = new Form { Text = "Echogram", FormBorderStyle = FormBorderStyle.Sizable, StartPosition = FormStartPosition.Manual, Size = new Size(800, 600), Owner = this };
                echogramPopout.Load += (s, e) => ProgramSettings.ApplyEchogramPopoutSettings(echogramPopout);
                // FormClosing handlers run in the order they are attached, so docking happens
                // before the save.
                echogramPopout.FormClosing += OnEchogramPopout_FormClosing;
                echogramPopout.FormClosing += (s, e) => ProgramSettings.SaveEchogramPopoutSettings(echogramPopout);

                _echogramPopout = echogramPopout;
                Tabs.TabPages.Remove(EchogramTab);
                EchogramTab.Controls.Remove(EchogramPage);
                // Sized as in the tab rather than docked: under Mono an undocked control keeps the
                // docked size on screen once it shows again.
                echogramPopout.Layout += OnEchogramPopout_Layout;
                echogramPopout.Controls.Add(EchogramPage);
                echogramPopout.Show();
            }
            else if (!popout && _echogramPopout != null)
            {
                // The reference is kept because DockEchogram clears the field before the form is
                // closed.
                Form echogramPopout = _echogramPopout;
                DockEchogram();
                echogramPopout.Close();
            }
        }

        private void OnEchogramPopout_Layout(object? sender, LayoutEventArgs e)
        {
            // Layouts from a form that no longer holds the page are ignored.
            if (sender == _echogramPopout)
                EchogramPage.SetLayout(_echogramPopout.ClientSize.Width, _echogramPopout.ClientSize.Height);
        }

        /// <summary>
        /// A user's close docks the echogram back, so it is never lost, before the popout's
        /// settings are saved; a close because the main window closes keeps the preference.
        /// </summary>
        private void OnEchogramPopout_FormClosing(object? sender, FormClosingEventArgs e)
        {
            if (sender == _echogramPopout && e.CloseReason == CloseReason.UserClosing)
            {
                DockEchogram();
                // If this raises EchogramIsPopoutChanged, SetEchogramPopout(false) finds the field
                // already null and does nothing.
                ProgramSettings.EchogramIsPopout = false;
            }
        }

        private void DockEchogram()
        {
            // Both callers reach this line only while the popout exists, so the field is not null
            // here.
            _echogramPopout!.Controls.Remove(EchogramPage);
            _echogramPopout = null;
            EchogramTab.Controls.Add(EchogramPage);
            // The tab that was showing stays selected, as the insert moves it to another index.
            TabPage selected = Tabs.SelectedTab;
            // Index 1 puts the echogram tab back between the Configuration and Info tabs.
            Tabs.TabPages.Insert(1, EchogramTab);
            Tabs.SelectedTab = selected;
            // The page was last sized for the popout, so it is sized again for the tab area.
            UpdatePagesLayout();
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The program-wide events would otherwise keep calling into this window.
                MessageLog.NewMessage -= OnMessageLog_NewMessage;
                ProgramSettings.DistanceUnitChanged -= OnProgramSettings_UnitChanged;
                ProgramSettings.TemperatureUnitChanged -= OnProgramSettings_UnitChanged;
                ProgramSettings.EchogramIsPopoutChanged -= OnProgramSettings_EchogramIsPopoutChanged;
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            MenuBar = new MenuStrip();
            SettingsMenu = new ToolStripMenuItem();
            PreferencesMenuItem = new ToolStripMenuItem();
            ConnectionBar = new TableLayoutPanel();
            PortComboBox = new ComboBox();
            BaudComboBox = new ComboBox();
            ConnectBtn = new Button();
            Tabs = new TabControl();
            ConfigurationTab = new TabPage();
            EchogramTab = new TabPage();
            InfoTab = new TabPage();
            SidePanel = new Panel();
            ReadingsTable = new TableLayoutPanel();
            LogPanel = new FlowLayoutPanel();
            MenuBar.SuspendLayout();
            ConnectionBar.SuspendLayout();
            Tabs.SuspendLayout();
            SidePanel.SuspendLayout();
            SuspendLayout();
            // 
            // Menu
            // 
            MenuBar.Items.AddRange(new ToolStripItem[] { SettingsMenu });
            MenuBar.Location = new Point(0, 0);
            MenuBar.Name = "MenuBar";
            MenuBar.Size = new Size(1280, 24);
            MenuBar.TabIndex = 0;
            // 
            // SettingsMenu
            // 
            SettingsMenu.DropDownItems.AddRange(new ToolStripItem[] { PreferencesMenuItem });
            SettingsMenu.Name = "SettingsMenu";
            SettingsMenu.Text = "Settings";
            // 
            // PreferencesMenuItem
            // 
            PreferencesMenuItem.Name = "PreferencesMenuItem";
            PreferencesMenuItem.Text = "Preferences...";
            // 
            // ConnectionBar
            // 
            ConnectionBar.AutoSize = true;
            ConnectionBar.BackColor = TorteFen.Blue;
            ConnectionBar.ColumnCount = 4;
            ConnectionBar.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 320F));
            ConnectionBar.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            ConnectionBar.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180F));
            ConnectionBar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            ConnectionBar.Controls.Add(PortComboBox, 0, 0);
            ConnectionBar.Controls.Add(BaudComboBox, 1, 0);
            ConnectionBar.Controls.Add(ConnectBtn, 2, 0);
            ConnectionBar.Dock = DockStyle.Top;
            ConnectionBar.Location = new Point(0, 24);
            ConnectionBar.Name = "ConnectionBar";
            ConnectionBar.Padding = new Padding(8);
            ConnectionBar.RowCount = 1;
            ConnectionBar.RowStyles.Add(new RowStyle());
            ConnectionBar.Size = new Size(1280, 56);
            ConnectionBar.TabIndex = 1;
            // 
            // PortComboBox
            // 
            PortComboBox.Dock = DockStyle.Fill;
            PortComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            PortComboBox.Margin = new Padding(0, 0, 8, 0);
            PortComboBox.Name = "PortComboBox";
            PortComboBox.TabIndex = 0;
            // 
            // BaudComboBox
            // 
            BaudComboBox.Dock = DockStyle.Fill;
            BaudComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            BaudComboBox.Margin = new Padding(0, 0, 8, 0);
            BaudComboBox.Name = "BaudComboBox";
            BaudComboBox.TabIndex = 1;
            // 
            // ConnectBtn
            // 
            ConnectBtn.BackColor = Color.White;
            ConnectBtn.Dock = DockStyle.Fill;
            ConnectBtn.Margin = new Padding(0);
            ConnectBtn.Name = "ConnectBtn";
            ConnectBtn.TabIndex = 2;
            ConnectBtn.Text = "Connect";
            ConnectBtn.UseVisualStyleBackColor = false;
            // 
            // Tabs
            // 
            Tabs.Controls.Add(ConfigurationTab);
            Tabs.Controls.Add(EchogramTab);
            Tabs.Controls.Add(InfoTab);
            Tabs.Dock = DockStyle.Fill;
            Tabs.Name = "Tabs";
            Tabs.SelectedIndex = 0;
            Tabs.TabIndex = 2;
            // 
            // ConfigurationTab
            // 
            ConfigurationTab.AutoScroll = true;
            ConfigurationTab.Name = "ConfigurationTab";
            ConfigurationTab.Padding = new Padding(8);
            ConfigurationTab.Text = "Configuration";
            // 
            // EchogramTab
            // 
            EchogramTab.Name = "EchogramTab";
            EchogramTab.Text = "Echogram";
            // 
            // InfoTab
            // 
            InfoTab.AutoScroll = true;
            InfoTab.Name = "InfoTab";
            InfoTab.Padding = new Padding(8);
            InfoTab.Text = "Info";
            // 
            // SidePanel
            // 
            SidePanel.Controls.Add(LogPanel);
            SidePanel.Controls.Add(ReadingsTable);
            SidePanel.Dock = DockStyle.Right;
            SidePanel.Name = "SidePanel";
            SidePanel.Padding = new Padding(8);
            SidePanel.Size = new Size(380, 700);
            SidePanel.TabIndex = 3;
            // 
            // ReadingsTable
            // 
            ReadingsTable.AutoSize = true;
            ReadingsTable.BackColor = Color.White;
            ReadingsTable.ColumnCount = 2;
            ReadingsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            ReadingsTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            ReadingsTable.Dock = DockStyle.Top;
            ReadingsTable.Name = "ReadingsTable";
            ReadingsTable.Padding = new Padding(8);
            ReadingsTable.TabIndex = 0;
            // 
            // LogPanel
            // 
            LogPanel.AutoScroll = true;
            LogPanel.BackColor = Color.White;
            LogPanel.Dock = DockStyle.Fill;
            LogPanel.FlowDirection = FlowDirection.TopDown;
            LogPanel.Name = "LogPanel";
            LogPanel.Padding = new Padding(8);
            LogPanel.TabIndex = 1;
            LogPanel.WrapContents = false;
            // 
            // MainWindow
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(1280, 800);
            Controls.Add(Tabs);
            Controls.Add(SidePanel);
            Controls.Add(ConnectionBar);
            Controls.Add(MenuBar);
            Font = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
            MainMenuStrip = MenuBar;
            Name = "MainWindow";
            Text = "CEE-LINE Connect 3";
            MenuBar.ResumeLayout(false);
            MenuBar.PerformLayout();
            ConnectionBar.ResumeLayout(false);
            Tabs.ResumeLayout(false);
            SidePanel.ResumeLayout(false);
            SidePanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
