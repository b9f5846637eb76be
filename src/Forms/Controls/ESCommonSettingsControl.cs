/*
 * Keeps five settings (max depth, ping rate, sound velocity, output format, baud rate) and their
 * on-screen controls in step in both directions. A setting's ValueChanged goes to
 * OnSetting_ValueChanged, which turns the stored value into display units or a list entry. User
 * edits go through OnControl_InputChanged back into the settings, and _ignoreChange stops the two
 * directions from feeding each other. Enabling works in layers: Enable sets a form-wide flag,
 * UpdateControlsEnabled applies that flag plus the auto-save and output-format rules, and each
 * button's EnabledChanged restyles the buttons through UpdateButtonsDisplay. The constructor binds
 * everything, then leaves every control disabled until Enable(true) is called.
 */
using GALLAREN.Utils;

namespace GALLAREN.Forms.Controls
{
    /// <summary>
    /// ES Common settings control
    /// </summary>
    public partial class ESCommonSettingsControl : UserControl
    {
        /// <summary>
        /// Used only when a new AdvancedWindow is created.
        /// </summary>
        private readonly App _app;
        /// <summary>
        /// All five bound settings are read from this group, taken from app.Settings.Common once at
        /// construction.
        /// </summary>
        private readonly Settings.ESCommonSettings _settings;

        /// <summary>
        /// Holds the last window opened from this control, so a later open or a full disable can
        /// close it first; it stays null until the Advanced button is first clicked.
        /// </summary>
        public AdvancedWindow AdvancedWindow;

        /// <summary>
        /// Form-wide enable request set by Enable; UpdateControlsEnabled checks it before the
        /// per-setting rules. It starts false, so nothing can be edited until Enable(true).
        /// </summary>
        private bool _formEnabled;
        /// <summary>
        /// True while setting-driven code writes a control value, so OnControl_InputChanged drops
        /// the resulting event instead of writing the same value back into the setting.
        /// </summary>
        private bool _ignoreChange;

        /// <summary>
        /// Order matters: InitializeComponent must create the controls before any handler is
        /// attached, and the Bind calls fill the lists and push the current setting values into the
        /// controls. DisableAllControls runs last, so the values are shown but can't be edited.
        /// </summary>
        public ESCommonSettingsControl(App app) 
        {
            _app = app;
            _settings = app.Settings.Common;

            _formEnabled = false;
            _ignoreChange = false;

            InitializeComponent();

            // Removes the designer's maximum width limit; a zero size means no limit in either
            // direction.
            MaximumSize = new Size(0, 0);

            // ui events/binding
            SaveBtn.Click += OnSaveBtn_Click;
            ResetBtn.Click += OnResetBtn_Click;
            AdvBtn.Click += OnAdvBtn_Click;

            // Any Enabled change on any of the three buttons restyles all of them, so other code
            // only has to toggle Enabled.
            SaveBtn.EnabledChanged += (s, e) => UpdateButtonsDisplay();
            ResetBtn.EnabledChanged += (s, e) => UpdateButtonsDisplay();
            AdvBtn.EnabledChanged += (s, e) => UpdateButtonsDisplay();

            // An auto-save change affects both the Save button's look and whether it is enabled,
            // so the handler refreshes both.
            ProgramSettings.AutoSaveEnabledChanged += OnAutoSaveEnabledChanged;

            // ensure buttons have correct initial display
            UpdateButtonsDisplay();

            // Bind controls to settings value changes
            BindMaxDepth();
            BindPingRate();
            BindSoundVelocity();
            BindOutputFormat();
            BindBaudRate();

            // We need to know when the option lists are updated!
            _settings.OutputFormatCode.Initialised += OnSetting_Initialised;
            // Initialised marks a replaced option list rather than a new value;
            // OnSetting_Initialised rebuilds the matching combo box.
            _settings.BaudRateCode.Initialised += OnSetting_Initialised;

            // Bind controls to conditional enables
            BindConditionalControls();

            // Initial states
            DisableAllControls();
        }

        // if App.Units changes - update my controls that are unit converted.

        public void OnApp_UnitsChanged(ProgramSettings.DistanceUnits d)
        {
            // Unbinding first keeps each handler attached only once. The rebind reads the unit for
            // the label again and shows the current stored value in the new unit; ping rate and
            // the two code lists have no unit and stay as they are.
            UnBindMaxDepth();
            BindMaxDepth();

            UnBindSoundVelocity();
            BindSoundVelocity();
        }

        /// <summary>
        /// Enable/Disable whole form. Disables all sub controls and sets all controls as disabled. 
        /// Controls will update based on value changes & thus, when re-enabled, show correct details.
        /// NOTE: This is not hooked up to settings handling / settings updates and the like.
        /// </summary>
        /// <param name="enable"></param>
        public void Enable(bool enable)
        {
            // The flag is stored and the rules are recomputed, so the auto-save and output-format
            // rules still apply; disabling also closes any open advanced window through
            // DisableAllControls.
            this.InvokeIfRequired(() =>
            {
                _formEnabled = enable;
                UpdateControlsEnabled();
            });
        }

        public void UpdateButtonsDisplay()
        {
            // Save has three looks, checked in this order: auto-save wins even if the button is
            // enabled, then enabled, then idle. Reset and Advanced only switch between active and
            // idle. Flat style and zero border are set before the branches, so every look starts
            // from the same base.
            this.InvokeIfRequired(() =>
            {
                // "unstyle" any control overrides
                SaveBtn.FlatStyle = FlatStyle.Flat;
                SaveBtn.FlatAppearance.BorderSize = 0;
                if (ProgramSettings.AutoSaveEnabled)
                {
                    // Auto Save Display
                    SaveBtnBg.BackColor = SystemColors.ControlLight;
                    SaveBtn.ForeColor = Color.Black;
                    SaveBtn.BackColor = TorteFen.Highlight;
                    SaveBtn.FlatAppearance.MouseOverBackColor = Color.Transparent;
                    SaveBtn.FlatAppearance.MouseDownBackColor = Color.Transparent;
                    SaveBtn.Text = "Auto Saving ...";
                }
                else if (SaveBtn.Enabled)
                {
                    // Save Button display
                    SaveBtn.BackColor = Color.Transparent;
                    SaveBtn.FlatAppearance.MouseOverBackColor = TorteFen.Highlight;
                    SaveBtn.FlatAppearance.MouseDownBackColor = TorteFen.Select;

                    // In the active look the button itself is transparent, so the colour comes
                    // from its background panel.
                    SaveBtnBg.BackColor = TorteFen.SuccessGreen;
                    SaveBtn.ForeColor = Color.White;
                    SaveBtn.Text = "Save Settings";
                }
                else
                {
                    // Idle display
                    SaveBtnBg.BackColor = SystemColors.ControlLight;
                    SaveBtn.ForeColor = Color.Black;
                    SaveBtn.BackColor = TorteFen.Highlight;
                    SaveBtn.FlatAppearance.MouseOverBackColor = Color.Transparent;
                    SaveBtn.FlatAppearance.MouseDownBackColor = Color.Transparent;
                    SaveBtn.Text = "Save Settings";
                }

                // Factory Reset 
                ResetBtnBg.BackColor = SystemColors.ControlLight;
                ResetBtn.ForeColor = Color.Black;
                ResetBtn.FlatStyle = FlatStyle.Flat;
                ResetBtn.FlatAppearance.BorderSize = 0;
                if (ResetBtn.Enabled)
                {
                    // Active
                    ResetBtn.BackColor = Color.Transparent;
                    ResetBtn.FlatAppearance.MouseOverBackColor = TorteFen.Highlight;
                    ResetBtn.FlatAppearance.MouseDownBackColor = TorteFen.Select;
                }
                else
                {
                    // Idle
                    ResetBtn.BackColor = TorteFen.Highlight;
                    ResetBtn.FlatAppearance.MouseOverBackColor = Color.Transparent;
                    ResetBtn.FlatAppearance.MouseDownBackColor = Color.Transparent;
                }

                // Adv Button
                AdvBtnBg.BackColor = SystemColors.ControlLight;
                AdvBtn.ForeColor = Color.Black;
                AdvBtn.FlatStyle = FlatStyle.Flat;
                AdvBtn.FlatAppearance.BorderSize = 0;
                if (AdvBtn.Enabled)
                {
                    // Active
                    AdvBtn.BackColor = Color.Transparent;
                    AdvBtn.FlatAppearance.MouseOverBackColor = TorteFen.Highlight;
                    AdvBtn.FlatAppearance.MouseDownBackColor = TorteFen.Select;
                }
                else
                {
                    // Idle
                    AdvBtn.BackColor = TorteFen.Highlight;
                    AdvBtn.FlatAppearance.MouseOverBackColor = Color.Transparent;
                    AdvBtn.FlatAppearance.MouseDownBackColor = Color.Transparent;
                }
            });
        }

        private void DisableAllControls()
        {
            this.InvokeIfRequired(() =>
            {
                // Closing the advanced window here means that losing form enable also removes that
                // window.
                AdvancedWindow?.Close();

                SaveBtn.Enabled = false;
                ResetBtn.Enabled = false;
                AdvBtn.Enabled = false;

                MaxDepthCtl.Enabled = false;
                PingRateCtl.Enabled = false;
                SoundVelocityCtl.Enabled = false;
                OutputFormatCtl.Enabled = false;
                BaudRateCtl.Enabled = false;
            });
        }

        private void UpdateControlsEnabled()
        {
            // With the form enabled, Save is enabled only when auto-save is off, and Reset,
            // Advanced and the output format list are always enabled. The other four are enabled
            // only when the output format code is not 6.
            this.InvokeIfRequired(() =>
            {
                if (!_formEnabled)
                {
                    DisableAllControls();
                }
                else
                {
                    // Enabled, but some controls may become re-disabled by their matching settings
                    if (ProgramSettings.AutoSaveEnabled)
                    {
                        SaveBtn.Enabled = false;
                    }
                    else
                    {
                        SaveBtn.Enabled = true;
                    }
                    ResetBtn.Enabled = true;
                    AdvBtn.Enabled = true;

                    OutputFormatCtl.Enabled = true;
                    // Code 6 locks depth, ping rate, sound velocity and baud rate but leaves the
                    // format list enabled, so the format can still be changed.
                    if (_settings.OutputFormatCode.Value == 6)
                    {
                        // no need to set / etc. etc.
                        MaxDepthCtl.Enabled = false;
                        PingRateCtl.Enabled = false;
                        SoundVelocityCtl.Enabled = false;
                        BaudRateCtl.Enabled = false;
                    }
                    else
                    {
                        MaxDepthCtl.Enabled = true;
                        PingRateCtl.Enabled = true;
                        SoundVelocityCtl.Enabled = true;
                        BaudRateCtl.Enabled = true;
                    }
                }
            });
        }

        /// <summary>
        /// Only the label and the control limits depend on units; the value itself is converted in
        /// OnSetting_ValueChanged and OnControl_InputChanged. Min and max are opened to the full
        /// decimal range in place of the designer's 0 to 100, leaving range limits to the setting's
        /// RangeClip and CheckRange.
        /// </summary>
        public void BindMaxDepthUnits()
        {
            if (ProgramSettings.DistanceUnit == ProgramSettings.DistanceUnits.FEET)
            {
                MaxDepthLabel.Text = "Max Depth (ft):";
            }
            else
            {
                MaxDepthLabel.Text = "Max Depth (m):";
            }
            MaxDepthCtl.DecimalPlaces = 2;
            MaxDepthCtl.Increment = 1;
            MaxDepthCtl.Minimum = Decimal.MinValue;
            MaxDepthCtl.Maximum = Decimal.MaxValue;
        }

        /// <summary>
        /// Shows the current setting first, then attaches both directions. Before rebinding, call
        /// UnBindMaxDepth, or each handler ends up attached twice.
        /// </summary>
        public void BindMaxDepth()
        {
            BindMaxDepthUnits();

            // Init default
            OnSetting_ValueChanged(_settings.MaxDepth_mm, _settings.MaxDepth_mm.Value);

            // value changed automatically converts to
            _settings.MaxDepth_mm.ValueChanged += OnSetting_ValueChanged;

            // user changes update the setting, which then fires the setting value change event
            MaxDepthCtl.ValueChanged += OnControl_InputChanged;
        }
        /// <summary>
        /// Removes exactly the two handlers that BindMaxDepth adds; the label and limits stay as
        /// they are.
        /// </summary>
        public void UnBindMaxDepth()
        {
            _settings.MaxDepth_mm.ValueChanged -= OnSetting_ValueChanged;
            MaxDepthCtl.ValueChanged -= OnControl_InputChanged;
        }

        /// <summary>
        /// Ping rate has no unit conversion and no unbind, and is bound once from the constructor.
        /// The designer's zero decimal places stay in place; only the limits are opened.
        /// </summary>
        public void BindPingRate()
        {
            // Set min & max based on known allowable values
            PingRateCtl.Minimum = Decimal.MinValue;
            PingRateCtl.Maximum = Decimal.MaxValue;

            // Init default
            OnSetting_ValueChanged(_settings.PingRate_Hz, _settings.PingRate_Hz.Value);

            // value changed automatically converts to
            _settings.PingRate_Hz.ValueChanged += OnSetting_ValueChanged;

            // user changes update the setting, which then fires the setting value change event
            PingRateCtl.ValueChanged += OnControl_InputChanged;
        }

        /// <summary>
        /// Same as BindMaxDepthUnits, for the sound velocity label and control.
        /// </summary>
        public void BindSoundVelocityUnits()
        {
            if (ProgramSettings.DistanceUnit == ProgramSettings.DistanceUnits.FEET)
            {
                SoundVelocityLabel.Text = "Sound Vel (ft/s):";
            }
            else
            {
                SoundVelocityLabel.Text = "Sound Vel (m/s):";
            }
            SoundVelocityCtl.DecimalPlaces = 2;
            SoundVelocityCtl.Increment = 1;
            SoundVelocityCtl.Minimum = Decimal.MinValue;
            SoundVelocityCtl.Maximum = Decimal.MaxValue;
        }
        
        /// <summary>
        /// Same pattern as BindMaxDepth; OnApp_UnitsChanged depends on UnBindSoundVelocity removing
        /// these two handlers before this runs again.
        /// </summary>
        public void BindSoundVelocity()
        {
            BindSoundVelocityUnits();

            // Init default
            OnSetting_ValueChanged(_settings.SoundVelocity_mm_s, _settings.SoundVelocity_mm_s.Value);

            // Reflect changes back into the ctl
            _settings.SoundVelocity_mm_s.ValueChanged += OnSetting_ValueChanged;

            // user changes update the setting, which then fires the setting value change event
            SoundVelocityCtl.ValueChanged += OnControl_InputChanged;
        }

        public void UnBindSoundVelocity()
        {
            _settings.SoundVelocity_mm_s.ValueChanged -= OnSetting_ValueChanged;
            SoundVelocityCtl.ValueChanged -= OnControl_InputChanged;
        }

        /// <summary>
        /// The list shows the option dictionary's keys in their enumeration order. Index 0 is a
        /// placeholder that the following OnSetting_ValueChanged call replaces with the entry for
        /// the current code. SelectionChangeCommitted is raised only for user selections, not for
        /// the SelectedIndex writes made in code.
        /// </summary>
        public void BindOutputFormat()
        {
            // We need to populate the selection list based off the option list
            OutputFormatCtl.Items.AddRange(_settings.OutputFormatCode.Options.Keys.ToArray());

            // Initially the first option is selected
            OutputFormatCtl.SelectedIndex = 0;
            
            OnSetting_ValueChanged(_settings.OutputFormatCode, _settings.OutputFormatCode.Value);
            
            _settings.OutputFormatCode.ValueChanged += OnSetting_ValueChanged;
            
            OutputFormatCtl.SelectionChangeCommitted += OnControl_InputChanged;
        }

        /// <summary>
        /// Same flow as BindOutputFormat, for the baud rate code list.
        /// </summary>
        public void BindBaudRate()
        {
            BaudRateCtl.Items.AddRange(_settings.BaudRateCode.Options.Keys.ToArray());
            BaudRateCtl.SelectedIndex = 0;

            OnSetting_ValueChanged(_settings.BaudRateCode, _settings.BaudRateCode.Value);
            _settings.BaudRateCode.ValueChanged += OnSetting_ValueChanged;
            BaudRateCtl.SelectionChangeCommitted += OnControl_InputChanged;
        }

        public void BindConditionalControls()
        {
            // Any output format change, whether from the user or elsewhere, re-evaluates which
            // controls are enabled.
            _settings.OutputFormatCode.ValueChanged += (s, v) => UpdateControlsEnabled();
        }

        private void OnAutoSaveEnabledChanged(bool enabled)
        {
            UpdateButtonsDisplay();
            UpdateControlsEnabled();
        }

        private void OnSaveBtn_Click(object? sender, EventArgs e)
        {
            // Saving is passed to the settings group; this button is disabled while auto-save is
            // on.
            _settings.RequestSaveSettings();
        }

        private void OnResetBtn_Click(object? sender, EventArgs e)
        {
            var confirm = MessageBox.Show(Dialog.ConfirmFactoryReset, "NOTE", MessageBoxButtons.OKCancel);
            // Only an explicit OK goes ahead; Cancel or closing the dialog leaves the settings
            // untouched.
            if (confirm != DialogResult.OK)
            {
                return;
            }

            _settings.RequestFactoryReset();
        }

        private void OnAdvBtn_Click(object? sender, EventArgs e)
        {
            // A window opened earlier from this control is closed before the new one is created.
            AdvancedWindow?.Close();
            AdvancedWindow = new AdvancedWindow(_app);
            AdvancedWindow.Show();
            // The position is set after Show, using the hosting form as the parent.
            AdvancedWindow.Location = ControlHelper.CentreChildWindow(ParentForm, AdvancedWindow);
        }

        /// <summary>
        ///  Initialised isn't a "setting value changed" event (so only when setting specific options lists
        /// </summary>
        /// <param name="sender"></param>
        public void OnSetting_Initialised(object sender)
        {
            // Rebuilds the matching combo box from the new option list and reselects the current
            // code; other senders are ignored. Clear also removes any UNKNOWN entry added earlier,
            // which comes back only if the current code is still missing.
            this.InvokeIfRequired(() =>
            {
                if (sender is Settings.TrackedValue t)
                {
                    if (t == _settings.OutputFormatCode)
                    {
                        // The option list has changed
                        OutputFormatCtl.Items.Clear();

                        OutputFormatCtl.Items.AddRange(_settings.OutputFormatCode.Options.Keys.ToArray());

                        // Initially the first option is selected
                        OutputFormatCtl.SelectedIndex = 0;

                        OnSetting_ValueChanged(_settings.OutputFormatCode, _settings.OutputFormatCode.Value);
                    }
                    else if (t == _settings.BaudRateCode)
                    {
                        BaudRateCtl.Items.Clear();

                        BaudRateCtl.Items.AddRange(_settings.BaudRateCode.Options.Keys.ToArray());

                        BaudRateCtl.SelectedIndex = 0;

                        OnSetting_ValueChanged(_settings.BaudRateCode, _settings.BaudRateCode.Value);
                    }
                }
            });
        }

        private void OnControl_InputChanged(object? sender, EventArgs e)
        {
            // Set while OnSetting_ValueChanged writes a control, so only user edits get past this
            // point.
            if (_ignoreChange)
            {
                return;
            }

            if (sender is Control c)
            {
                // The sender is compared with the NumberBox's inner NumericUpDown, so this branch
                // runs only when that inner control raises the event.
                if (c == MaxDepthCtl.NumericUpDown)
                {
                    double meters = (double)(double)MaxDepthCtl.Value;
                    if (ProgramSettings.DistanceUnit == ProgramSettings.DistanceUnits.FEET)
                    {
                        meters = DataHelper.Feet_To_Metres(meters);

                    }

                    // The product is held inside the int range before the cast, so a huge entry
                    // clips to the maximum instead of wrapping.
                    int depth_mm = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, meters * 1000));

                    // The display value becomes stored thousandths: 12.35 m gives 12350, and the
                    // int cast drops any leftover fraction toward zero. RangeClip then limits the
                    // result to the setting's own range.
                    _settings.MaxDepth_mm.Value = _settings.MaxDepth_mm.RangeClip(depth_mm);
                }
                else if (c == PingRateCtl.NumericUpDown)
                {
                    // The decimal is kept within int range, then the cast drops the fraction
                    // toward zero, so 9.7 becomes 9.
                    int pingRate = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, PingRateCtl.Value));
                    
                    _settings.PingRate_Hz.Value = _settings.PingRate_Hz.RangeClip(pingRate);
                }
                else if (c == SoundVelocityCtl.NumericUpDown)
                {
                    // Same conversion as max depth: 1500 entered in metres is stored as 1500000.
                    double velocity_mps = (double)(double)SoundVelocityCtl.Value;
                    if (ProgramSettings.DistanceUnit == ProgramSettings.DistanceUnits.FEET)
                    {
                        velocity_mps = DataHelper.Feet_To_Metres(velocity_mps);
                    }

                    int velocity_mm_s = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, velocity_mps * 1000));

                    _settings.SoundVelocity_mm_s.Value = _settings.SoundVelocity_mm_s.RangeClip(velocity_mm_s);
                }
                else if (c == OutputFormatCtl)
                {
                    // get the key - thus the value ... then translate back the value to the setting & thus items display
                    int s = OutputFormatCtl.SelectedIndex;
                    // Items hold the option keys as strings, so the selected entry maps back to
                    // its code. The inserted UNKNOWN entry has no option, so choosing it changes
                    // nothing.
                    string key = (string)OutputFormatCtl.Items[s];
                    if (_settings.OutputFormatCode.Options.TryGetValue(key, out int v))
                    {
                        if (v == 6)
                        {
                            var confirm = MessageBox.Show(Dialog.ConfirmEVLATECFormat, "NOTE", MessageBoxButtons.OKCancel);
                            if (confirm != DialogResult.OK)
                            {
                                // back to where we were before setting change ...
                                // Note: the setting does not change (not value wise)
                                OnSetting_ValueChanged(_settings.OutputFormatCode, _settings.OutputFormatCode.Value);
                                return;
                            }
                        }

                        // If the setting then raises ValueChanged, the handler from
                        // BindConditionalControls re-evaluates the enables.
                        _settings.OutputFormatCode.Value = v;
                    }
                }
                else if (c == BaudRateCtl)
                {
                    // get the key - thus the value ... then translate back the value to the setting & thus items display
                    int s = BaudRateCtl.SelectedIndex;
                    string key = (string)BaudRateCtl.Items[s];
                    if (_settings.BaudRateCode.Options.TryGetValue(key, out int v))
                    {
                        // Unlike output format, where only code 6 asks first, every committed baud
                        // rate pick asks for confirmation.
                        var confirm = MessageBox.Show(Dialog.ConfirmBaudRateChange, "NOTE", MessageBoxButtons.OKCancel);
                        if (confirm != DialogResult.OK)
                        {
                            // back to where we were before setting change ...
                            // Note: the setting does not change (not value wise)
                            OnSetting_ValueChanged(_settings.BaudRateCode, _settings.BaudRateCode.Value);
                            return;
                        }

                        _settings.BaudRateCode.Value = v;
                    }
                }
            }
        }

        /// <summary>
        /// Each branch matches the sender against one tracked value and needs an int payload; other
        /// senders or types fall through and do nothing. Out-of-range values are logged as warnings
        /// but still shown, and each control write is wrapped in _ignoreChange.
        /// </summary>
        private void OnSetting_ValueChanged(object? sender, object value)
        {
            this.InvokeIfRequired(() =>
            {
                if (sender is Settings.TrackedValue t)
                {
                    // Stored thousandths become display units, so 12350 shows as 12.35 in metres;
                    // in feet Metres_To_Feet is applied with the arguments given.
                    if (t == _settings.MaxDepth_mm && value is int depthInt)
                    {
                        // reflect the change in the control (with unit conversion if applicable)
                        double depthD = depthInt * 0.001;

                        // Unit conversion
                        if (ProgramSettings.DistanceUnit == ProgramSettings.DistanceUnits.FEET)
                        {
                            depthD = DataHelper.Metres_To_Feet(depthD, 0.01, 2);
                        }

                        // The range check uses the stored int, while the log shows the converted
                        // display value.
                        if (!_settings.MaxDepth_mm.CheckRange(depthInt))
                        {
                            MessageLog.Write(MessageLog.Level.WARNING, $"{_settings.MaxDepth_mm.Name} value ({depthD}) OOB.");
                        }

                        _ignoreChange = true;
                        // NumericUpDown throws if Value lies outside Minimum to Maximum, which is
                        // why BindMaxDepthUnits opens those limits fully.
                        MaxDepthCtl.Value = (decimal)depthD;
                        _ignoreChange = false;
                    }
                    else if (t == _settings.PingRate_Hz && value is int pingRateInt)
                    {
                        if (!_settings.PingRate_Hz.CheckRange(pingRateInt))
                        {
                            MessageLog.Write(MessageLog.Level.WARNING, $"{_settings.PingRate_Hz.Name} value ({pingRateInt}) OOB.");
                        }

                        _ignoreChange = true;
                        // Stored and shown as the same int, with no scaling or unit change.
                        PingRateCtl.Value = pingRateInt;
                        _ignoreChange = false;
                    }
                    else if (t == _settings.SoundVelocity_mm_s && value is int soundVelInt)
                    {
                        double soundVelD = soundVelInt * 0.001;

                        // Unit conversion
                        if (ProgramSettings.DistanceUnit == ProgramSettings.DistanceUnits.FEET)
                        {
                            soundVelD = DataHelper.Metres_To_Feet(soundVelD, 0.01, 2);
                        }

                        if (!_settings.SoundVelocity_mm_s.CheckRange(soundVelInt))
                        {
                            MessageLog.Write(MessageLog.Level.WARNING, $"{_settings.SoundVelocity_mm_s.Name} value ({soundVelD}) OOB.");
                        }

                        _ignoreChange = true;
                        SoundVelocityCtl.Value = (decimal)soundVelD;
                        _ignoreChange = false;
                    }
                    else if (t == _settings.OutputFormatCode && value is int outputFormatCode)
                    {
                        // When no option has this code, FirstOrDefault returns a default pair with
                        // a null key, so IndexOf gives -1 and the UNKNOWN branch runs. If two keys
                        // share a code, the first match is shown.
                        var kvp = _settings.OutputFormatCode.Options.FirstOrDefault(x => x.Value == outputFormatCode);
                        var item = kvp.Key;

                        int index = OutputFormatCtl.Items.IndexOf(item);
                        if (index == -1)
                        {
                            MessageLog.Write(MessageLog.Level.WARNING, $"{_settings.OutputFormatCode.Name} value ({outputFormatCode}) OOB.");
                            // UNKNOWN is only ever inserted at the top and only when it isn't
                            // already there, so repeated out-of-range codes share a single entry.
                            if (OutputFormatCtl.Items.IndexOf("UNKNOWN") != 0)
                            {
                                OutputFormatCtl.Items.Insert(0, "UNKNOWN");
                            }
                            index = 0;
                        }

                        _ignoreChange = true;
                        OutputFormatCtl.SelectedIndex = index;
                        _ignoreChange = false;
                    }
                    else if (t == _settings.BaudRateCode && value is int baudRateCode)
                    {
                        // Same lookup as the output format branch, against the baud rate options.
                        var kvp = _settings.BaudRateCode.Options.FirstOrDefault(x => x.Value == baudRateCode);
                        var item = kvp.Key;

                        int index = BaudRateCtl.Items.IndexOf(item);
                        if (index == -1)
                        {
                            MessageLog.Write(MessageLog.Level.WARNING, $"{_settings.BaudRateCode.Name} value ({baudRateCode}) OOB.");
                            if (BaudRateCtl.Items.IndexOf("UNKNOWN") != 0)
                            {
                                BaudRateCtl.Items.Insert(0, "UNKNOWN");
                            }
                            index = 0;
                        }

                        _ignoreChange = true;
                        BaudRateCtl.SelectedIndex = index;
                        _ignoreChange = false;
                    }
                }
            });
        }
    }
}
