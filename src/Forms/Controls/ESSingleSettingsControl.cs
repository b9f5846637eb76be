/*
 * Builds a settings panel for one ES channel (HIGH or LOW) and keeps its WinForms controls and
 * that channel's tracked settings in step in both directions. Each Bind method fills or ranges one
 * control, pushes the setting's current value into it through OnSetting_ValueChanged, then
 * subscribes to the setting's ValueChanged and the control's input event. OnControl_InputChanged
 * converts user input, range-clips it and writes it back to the setting, while the shared
 * _ignoreChange flag keeps programmatic display updates from being written back.
 * UpdateControlsEnabled decides which controls are editable from the form flag, channel
 * activation, the Enabled setting, the mode code and the common output format. While the device
 * mode is not 'm', dyno values take over the pulse cycles, gain and threshold readouts until the
 * device mode returns to 'm'.
 */
using static GALLAREN.Communication.Protocol;
using GALLAREN.Settings;
using GALLAREN.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GALLAREN.Forms.Controls
{
    public class ESSingleSettingsControl : UserControl
    {
        #region Data
            #region Private
                /// <summary>
                /// Used for activation checks, the HF mode and the common output format, all of
                /// which feed UpdateControlsEnabled.
                /// </summary>
                private readonly         App                       _app;
                /// <summary>
                /// Either app.Settings.HF or app.Settings.LF, chosen once in the constructor; every
                /// Bind method and handler reads and writes this object.
                /// </summary>
                private readonly         ESSingleSettings          _settings;
                /// <summary>
                /// Maps the combo text to the bool stored in _settings.Enabled; its keys fill
                /// EnabledCtl, and the reverse lookup in OnSetting_ValueChanged picks the text for
                /// a bool.
                /// </summary>
                private readonly         Dictionary<string, bool>  EnabledOptions = new Dictionary<string, bool>() { { "Enabled", true }, { "Disabled", false } };
                /// <summary>
                /// Set only by Enable; when false, UpdateControlsEnabled disables every control
                /// whatever the settings say.
                /// </summary>
                private           bool                             _formEnabled;
                /// <summary>
                /// Set to true around each programmatic write to a control so that
                /// OnControl_InputChanged returns at once and does not push the displayed value
                /// back into the setting.
                /// </summary>
                private           bool                             _ignoreChange;
                /// <summary>
                /// True once a dyno value has replaced a pulse cycles, gain or threshold readout;
                /// OnModeSetting_DeviceValueChanged uses it to know the stored values must be shown
                /// again.
                /// </summary>
                private           bool                             _fDynoDisplayed;
                /// <summary>
                /// Stays null unless something assigns it, in which case Dispose disposes it.
                /// </summary>
                private          IContainer?                       components         = null;
            #endregion

            #region Controls
                public  Label           HeaderLabel;
                private Label           EnabledLabel;
                private Label           ModeLabel;
                private Label           PulseCyclesLabel;
                private Label           GainLabel;
                private Label           ThresholdLabel;
                private Label           TVGLabel;
                private Label           FrequencyLabel;
                private Label           BlankingLabel;
                private Label           DraftLabel;
                private Label           IndexLabel;
                public  ComboBox        EnabledCtl;
                public  ComboBox        ModeCtl;
                public  NumberBox       PulseCyclesCtl;
                public  NumberBox       GainCtl;
                public  NumberBox       ThresholdCtl;
                public  ComboBox        TVGCtl;
                public  NumberBox       FrequencyCtl;
                public  NumberBox       BlankingCtl;
                public  NumberBox       DraftCtl;
                public  NumberBox       IndexCtl;
                public  TrackBar        PulseCyclesCtlBar;
                public  TrackBar        GainCtlBar;
                public  TrackBar        ThresholdCtlBar;
                private Panel           Border;
                private Panel           Card;
                private TableLayoutPanel Grid;
                private Panel           Header;
                private Panel           Sep1;
                private Panel           Sep2;
                private Panel           AltHeader;
                private TableLayoutPanel HeaderTable;
                private Panel            RightHeaderBtnBg;
                private Button           RightHeaderBtn;
                private Panel            LeftHeaderBtnBg;
                private Button           LeftHeaderBtn;

                /// <summary>
                /// Raised by whichever header button the constructor wires to OnHeaderBtn_Click,
                /// that is, the button for the other channel.
                /// </summary>
                public event Action? ToggleBtnClicked;
            #endregion
        #endregion

        /// <summary>
        /// The order matters: the controls must exist (InitializeComponent) before any Bind call,
        /// each Bind must run before BindConditionalControls, and DisableAllControls runs last so
        /// that the panel starts locked until Enable(true) is called.
        /// </summary>
        public ESSingleSettingsControl(ESID esID, App app)
        {
            _app    = app;
            // Only HIGH and LOW are accepted; any other ESID throws here, before any control is
            // created.
            _settings = esID switch
            {
                ESID.HIGH => app.Settings.HF,
                ESID.LOW  => app.Settings.LF,
                _ => throw new Exception($"ESID[{esID}] settings not supported.")
            };
            _formEnabled    = false;
            _ignoreChange   = false;
            _fDynoDisplayed = false;

            InitializeComponent();
            // Replaces the size limit of 1571 wide set in InitializeComponent with (0,0), which
            // leaves the control's size unbounded.
            MaximumSize = new Size(0,0);

            // Any ID other than HIGH gets the low-frequency title; the constructor has already
            // rejected every value except HIGH and LOW.
            HeaderLabel.Text = _settings.ID switch
            {
                ESID.HIGH => "High Frequency Settings",
                _         => "Low Frequency Settings"
            };
            LeftHeaderBtn.Text  = "HF Settings";
            RightHeaderBtn.Text = "LF Settings";
            // The button for this panel's own channel is drawn as current (transparent background,
            // white text, no hover or press colour) and is left unwired; only the other button
            // raises ToggleBtnClicked.
            if (_settings.ID == ESID.HIGH)
            {
                LeftHeaderBtnBg.BackColor                  = Color.Transparent;
                LeftHeaderBtn.BackColor                    = Color.Transparent;
                LeftHeaderBtn.FlatAppearance.MouseOverBackColor = Color.Transparent;
                LeftHeaderBtn.FlatAppearance.MouseDownBackColor = Color.Transparent;
                LeftHeaderBtn.ForeColor                    = Color.White;
                LeftHeaderBtn.FlatStyle                    = FlatStyle.Flat;
                LeftHeaderBtn.FlatAppearance.BorderSize    = 0;
                RightHeaderBtn.Click                      += OnHeaderBtn_Click;
            }
            else
            {
                RightHeaderBtnBg.BackColor                  = Color.Transparent;
                RightHeaderBtn.BackColor                    = Color.Transparent;
                RightHeaderBtn.FlatAppearance.MouseOverBackColor = Color.Transparent;
                RightHeaderBtn.FlatAppearance.MouseDownBackColor = Color.Transparent;
                RightHeaderBtn.ForeColor                    = Color.White;
                RightHeaderBtn.FlatStyle                    = FlatStyle.Flat;
                RightHeaderBtn.FlatAppearance.BorderSize    = 0;
                LeftHeaderBtn.Click                        += OnHeaderBtn_Click;
            }

            // Each Bind call shows the setting's current value before hooking the control's input
            // event, so the initial fill cannot write anything back to the settings.
            BindEnabled();
            BindMode();
            BindTVG();
            BindPulseCycles();
            BindGain();
            BindThreshold();
            BindFrequency();
            BindDraft();
            BindIndex();
            BindBlanking();

            // Only mode and TVG rebuild their option lists on Initialised; the Enabled list stays
            // the fixed pair from EnabledOptions.
            _settings.ModeCode.Initialised       += OnSetting_Initialised;
            _settings.TVGCode.Initialised        += OnSetting_Initialised;
            // Device-side mode changes are tracked separately from the requested ModeCode so that
            // the dyno readouts can be swapped back when the device reports 'm'.
            _settings.ModeCode.DeviceValueChanged  += OnModeSetting_DeviceValueChanged;
            // All three dyno settings share one handler, which tells them apart by sender.
            _settings.DynoPulseCycles.ValueChanged += OnDynoSetting_ValueChanged;
            _settings.DynoGain.ValueChanged        += OnDynoSetting_ValueChanged;
            _settings.DynoThreshold.ValueChanged   += OnDynoSetting_ValueChanged;

            // These subscriptions are added after the Bind calls, so for Enabled and ModeCode the
            // display handler runs before the enable state is recomputed.
            BindConditionalControls();
            DisableAllControls();
        }

        /// <summary>
        /// The flag is stored before recomputing, so UpdateControlsEnabled sees the new value.
        /// </summary>
        public void Enable(bool enable)
            => ControlHelper.InvokeIfRequired(this, () =>
            {
                _formEnabled = enable;
                UpdateControlsEnabled();
            });

        /// <summary>
        /// Gates run in order, and the first that fails disables everything. Example for a LOW
        /// panel with the form enabled and LOW activated: if HIGH is activated and HF ModeCode is
        /// 's', every LOW control stays off even when the LOW settings are enabled.
        /// </summary>
        private void UpdateControlsEnabled()
            => ControlHelper.InvokeIfRequired(this, () =>
            {
                if (!_formEnabled)
                    DisableAllControls();
                else if (!_app.Settings.ESIsActivated(_settings.ID))
                    DisableAllControls();
                else if (_settings.ID is ESID.LOW && _app.Settings.ESIsActivated(ESID.HIGH) && _app.Settings.HF.ModeCode.Value is 's')
                    DisableAllControls();
                else
                {
                    // EnabledCtl stays editable even when the setting is disabled, since it is the
                    // only way to turn the channel back on.
                    EnabledCtl.Enabled = true;
                    // With the channel disabled, every control except EnabledCtl is locked,
                    // including the track bars.
                    if (!_settings.Enabled.Value)
                    {
                        ModeCtl.Enabled          = false;
                        TVGCtl.Enabled           = false;
                        FrequencyCtl.Enabled     = false;
                        DraftCtl.Enabled         = false;
                        IndexCtl.Enabled         = false;
                        BlankingCtl.Enabled      = false;
                        PulseCyclesCtl.Enabled    = false;
                        PulseCyclesCtlBar.Enabled = false;
                        GainCtl.Enabled           = false;
                        GainCtlBar.Enabled        = false;
                        ThresholdCtl.Enabled      = false;
                        ThresholdCtlBar.Enabled   = false;
                    }
                    else
                    {
                        ModeCtl.Enabled      = true;
                        TVGCtl.Enabled       = true;
                        FrequencyCtl.Enabled = true;
                        BlankingCtl.Enabled  = true;
                        // When the common OutputFormatCode is 6, draft and index are locked while
                        // mode, TVG, frequency and blanking stay editable.
                        if (_app.Settings.Common.OutputFormatCode.Value is 6)
                        {
                            DraftCtl.Enabled = false;
                            IndexCtl.Enabled = false;
                        }
                        else
                        {
                            DraftCtl.Enabled = true;
                            IndexCtl.Enabled = true;
                        }
                        // Pulse cycles, gain and threshold, with their track bars, are editable
                        // only in mode 'm'; in any other mode they can hold dyno readouts instead.
                        if (_settings.ModeCode.Value is not 'm')
                        {
                            PulseCyclesCtl.Enabled    = false;
                            PulseCyclesCtlBar.Enabled = false;
                            GainCtl.Enabled           = false;
                            GainCtlBar.Enabled        = false;
                            ThresholdCtl.Enabled      = false;
                            ThresholdCtlBar.Enabled   = false;
                        }
                        else
                        {
                            PulseCyclesCtl.Enabled    = true;
                            PulseCyclesCtlBar.Enabled = true;
                            GainCtl.Enabled           = true;
                            GainCtlBar.Enabled        = true;
                            ThresholdCtl.Enabled      = true;
                            ThresholdCtlBar.Enabled   = true;
                        }
                    }
                }
            });

        /// <summary>
        /// Turns off every input control, EnabledCtl included; labels, headers and separators are
        /// untouched.
        /// </summary>
        private void DisableAllControls()
            => ControlHelper.InvokeIfRequired(this, () =>
            {
                EnabledCtl.Enabled        = false;
                ModeCtl.Enabled           = false;
                TVGCtl.Enabled            = false;
                FrequencyCtl.Enabled      = false;
                DraftCtl.Enabled          = false;
                IndexCtl.Enabled          = false;
                BlankingCtl.Enabled       = false;
                PulseCyclesCtl.Enabled    = false;
                PulseCyclesCtlBar.Enabled = false;
                GainCtl.Enabled           = false;
                GainCtlBar.Enabled        = false;
                ThresholdCtl.Enabled      = false;
                ThresholdCtlBar.Enabled   = false;
            });

        /// <summary>
        /// Header and AltHeader are both docked to the top of Border; one is hidden so that only
        /// one title bar shows.
        /// </summary>
        public void SetDefaultHeader()
            => ControlHelper.InvokeIfRequired(this, () =>
            {
                AltHeader.Visible = false;
                Header.Visible    = true;
            });

        /// <summary>
        /// Shows the two-button header, which the constructor styled so the other channel's button
        /// raises ToggleBtnClicked.
        /// </summary>
        public void SetAltHeader()
            => ControlHelper.InvokeIfRequired(this, () =>
            {
                Header.Visible    = false;
                AltHeader.Visible = true;
            });

        /// <summary>
        /// Called when the distance unit changes. The unit is read from
        /// ProgramSettings.DistanceUnit rather than from the argument. Each distance control is
        /// unbound and rebound so that its label, decimals and displayed value are redone in the
        /// new unit.
        /// </summary>
        public void OnApp_UnitsChanged(ProgramSettings.DistanceUnits d)
        {
            // Unbinding first keeps the rebind from adding a second copy of each handler, which
            // would otherwise run twice per change.
            UnBindDraft();
            BindDraft();
            UnBindIndex();
            BindIndex();
            UnBindBlanking();
            BindBlanking();
        }

        /// <summary>
        /// Public so the header buttons can share it; it only forwards the click as
        /// ToggleBtnClicked.
        /// </summary>
        public void OnHeaderBtn_Click(object sender, EventArgs e)
            => ToggleBtnClicked?.Invoke();

        /// <summary>
        /// Repeated calls would append the two options again, because the list is not cleared
        /// first.
        /// </summary>
        public void BindEnabled()
        {
            // The combo lists the EnabledOptions keys in enumeration order; OnSetting_ValueChanged
            // finds the index again by text, so it does not depend on positions.
            EnabledCtl.Items.AddRange(EnabledOptions.Keys.ToArray());
            EnabledCtl.SelectedIndex = 0;
            // The initial sync runs before the control's event is hooked and also sets
            // _ignoreChange, so the current setting is shown without being written back.
            OnSetting_ValueChanged(_settings.Enabled, _settings.Enabled.Value);
            _settings.Enabled.ValueChanged  += OnSetting_ValueChanged;
            // SelectionChangeCommitted reacts to user picks, not to the SelectedIndex assignments
            // made by this class.
            EnabledCtl.SelectionChangeCommitted  += OnControl_InputChanged;
        }

        /// <summary>
        /// Same pattern as BindEnabled, but the option texts come from ModeCode.Options, which map
        /// text to a char code.
        /// </summary>
        public void BindMode()
        {
            ModeCtl.Items.AddRange(_settings.ModeCode.Options.Keys.ToArray());
            ModeCtl.SelectedIndex = 0;
            OnSetting_ValueChanged(_settings.ModeCode, _settings.ModeCode.Value);
            _settings.ModeCode.ValueChanged  += OnSetting_ValueChanged;
            ModeCtl.SelectionChangeCommitted += OnControl_InputChanged;
        }

        public void BindTVG()
        {
            TVGCtl.Items.AddRange(_settings.TVGCode.Options.Keys.ToArray());
            TVGCtl.SelectedIndex = 0;
            OnSetting_ValueChanged(_settings.TVGCode, _settings.TVGCode.Value);
            _settings.TVGCode.ValueChanged  += OnSetting_ValueChanged;
            TVGCtl.SelectionChangeCommitted += OnControl_InputChanged;
        }

        /// <summary>
        /// The number box is left unlimited while the track bar takes the setting's own Minimum and
        /// Maximum; user values are limited later through RangeClip.
        /// </summary>
        public void BindPulseCycles()
        {
            int min = _settings.PulseCycles.Minimum;
            int max = _settings.PulseCycles.Maximum;
            // With the limits at the decimal extremes, the box itself never rejects or alters a
            // value, so an out-of-range setting can still be displayed as it is.
            PulseCyclesCtl.Minimum    = decimal.MinValue;
            PulseCyclesCtl.Maximum    = decimal.MaxValue;
            // The track bar needs real limits; SafeSetTrackbarValue pins any value outside them to
            // the nearest end.
            PulseCyclesCtlBar.Minimum = min;
            PulseCyclesCtlBar.Maximum = max;
            // Both the box and the bar are wired to OnControl_InputChanged; when one is set in
            // code the other follows through OnSetting_ValueChanged under _ignoreChange.
            OnSetting_ValueChanged(_settings.PulseCycles, _settings.PulseCycles.Value);
            _settings.PulseCycles.ValueChanged += OnSetting_ValueChanged;
            PulseCyclesCtl.ValueChanged        += OnControl_InputChanged;
            PulseCyclesCtlBar.ValueChanged     += OnControl_InputChanged; 
        }

        public void BindGain()
        {
            // The bar's lower end is 30 above the setting's Minimum, while values shown on it pass
            // through DataHelper.GainShift; shifted values outside the bar's span are pinned to
            // its ends by SafeSetTrackbarValue.
            int min = _settings.Gain.Minimum + 30;
            int max = _settings.Gain.Maximum;
            GainCtl.Minimum    = decimal.MinValue;
            GainCtl.Maximum    = decimal.MaxValue;
            GainCtlBar.Minimum = min;
            GainCtlBar.Maximum = max;
            // The display goes through the Gain branch of OnSetting_ValueChanged, which shows
            // GainShift of the stored value rather than the raw value.
            OnSetting_ValueChanged(_settings.Gain, _settings.Gain.Value);
            _settings.Gain.ValueChanged += OnSetting_ValueChanged;
            GainCtl.ValueChanged        += OnControl_InputChanged;
            GainCtlBar.ValueChanged     += OnControl_InputChanged;
        }

        public void BindThreshold()
        {
            int min = _settings.Threshold.Minimum;
            int max = _settings.Threshold.Maximum;
            ThresholdCtl.Minimum    = decimal.MinValue;
            ThresholdCtl.Maximum    = decimal.MaxValue;
            ThresholdCtlBar.Minimum = min;
            ThresholdCtlBar.Maximum = max;
            OnSetting_ValueChanged(_settings.Threshold, _settings.Threshold.Value);
            _settings.Threshold.ValueChanged += OnSetting_ValueChanged;
            ThresholdCtl.ValueChanged        += OnControl_InputChanged;
            ThresholdCtlBar.ValueChanged     += OnControl_InputChanged;
        }

        /// <summary>
        /// Frequency has a number box only and no track bar, so the track-bar clamping used for the
        /// other numeric settings does not apply here.
        /// </summary>
        public void BindFrequency()
        {
            int min = _settings.Frequency_kHz.Minimum;
            int max = _settings.Frequency_kHz.Maximum;
            FrequencyCtl.Minimum = decimal.MinValue;
            FrequencyCtl.Maximum = decimal.MaxValue;
            OnSetting_ValueChanged(_settings.Frequency_kHz, _settings.Frequency_kHz.Value);
            _settings.Frequency_kHz.ValueChanged += OnSetting_ValueChanged;
            FrequencyCtl.ValueChanged            += OnControl_InputChanged;
        }

        public void BindDraftUnits()
        {
            // Only the label text depends on the unit; the stored setting is always in millimetres
            // and is converted when it is displayed or read back.
            if (ProgramSettings.DistanceUnit is ProgramSettings.DistanceUnits.FEET)
                DraftLabel.Text = "Draft (ft):";
            else
                DraftLabel.Text = "Draft (m):";
            // These overwrite the layout defaults of 0 decimals, step 1 and range 0..100, so the
            // box can show metres or feet to 2 places.
            DraftCtl.DecimalPlaces = 2;
            DraftCtl.Increment     = 0.1M;
            DraftCtl.Minimum       = decimal.MinValue;
            DraftCtl.Maximum       = decimal.MaxValue;
        }

        /// <summary>
        /// Unit setup must come before the value sync, because OnSetting_ValueChanged writes a
        /// converted decimal that needs the 2-decimal, unlimited box.
        /// </summary>
        public void BindDraft()
        {
            BindDraftUnits();
            OnSetting_ValueChanged(_settings.Draft_mm, _settings.Draft_mm.Value);
            _settings.Draft_mm.ValueChanged += OnSetting_ValueChanged;
            DraftCtl.ValueChanged           += OnControl_InputChanged;
        }
        
        /// <summary>
        /// Undoes exactly the two subscriptions that BindDraft adds; OnApp_UnitsChanged pairs the
        /// two.
        /// </summary>
        public void UnBindDraft()
        {
            _settings.Draft_mm.ValueChanged -= OnSetting_ValueChanged;
            DraftCtl.ValueChanged           -= OnControl_InputChanged;
        }

        public void BindIndexUnits()
        {
            if (ProgramSettings.DistanceUnit is ProgramSettings.DistanceUnits.FEET)
                IndexLabel.Text = "Index (ft):";
            else
                IndexLabel.Text = "Index (m):";
            IndexCtl.DecimalPlaces = 2;
            IndexCtl.Increment     = 0.1M;
            IndexCtl.Minimum       = decimal.MinValue;
            IndexCtl.Maximum       = decimal.MaxValue;
        }

        public void BindIndex()
        {
            BindIndexUnits();
            OnSetting_ValueChanged(_settings.Index_mm, _settings.Index_mm.Value);
            _settings.Index_mm.ValueChanged += OnSetting_ValueChanged;
            IndexCtl.ValueChanged           += OnControl_InputChanged;
        }

        public void UnBindIndex()
        {
            _settings.Index_mm.ValueChanged -= OnSetting_ValueChanged;
            IndexCtl.ValueChanged           -= OnControl_InputChanged;
        }

        public void BindBlankingUnits()
        {
            if (ProgramSettings.DistanceUnit is ProgramSettings.DistanceUnits.FEET)
                BlankingLabel.Text = "Blanking (ft):";
            else
                BlankingLabel.Text = "Blanking (m):";
            BlankingCtl.DecimalPlaces = 2;
            BlankingCtl.Increment     = 0.1M;
            BlankingCtl.Minimum       = decimal.MinValue;
            BlankingCtl.Maximum       = decimal.MaxValue;
        }

        public void BindBlanking()
        {
            BindBlankingUnits();
            OnSetting_ValueChanged(_settings.Blanking_mm, _settings.Blanking_mm.Value);
            _settings.Blanking_mm.ValueChanged += OnSetting_ValueChanged;
            BlankingCtl.ValueChanged           += OnControl_InputChanged;
        }

        public void UnBindBlanking()
        {
            _settings.Blanking_mm.ValueChanged -= OnSetting_ValueChanged;
            BlankingCtl.ValueChanged           -= OnControl_InputChanged;
        }

        /// <summary>
        /// The handlers are anonymous lambdas, so this class adds them only once, from the
        /// constructor.
        /// </summary>
        public void BindConditionalControls()
        {
            // Any change to Enabled, ModeCode or the common output format can change which
            // controls are editable.
            _settings.Enabled.ValueChanged    += (s, v) => UpdateControlsEnabled();
            _settings.ModeCode.ValueChanged   += (s, v) => UpdateControlsEnabled();
            _app.Settings.Common.OutputFormatCode.ValueChanged += (s, v) => UpdateControlsEnabled();
            // Only a LOW panel watches the HF mode, since the 's' lock in UpdateControlsEnabled
            // applies to LOW alone.
            if (_settings.ID is ESID.LOW)
                _app.Settings.HF.ModeCode.ValueChanged += (s, v) => UpdateControlsEnabled();
        }

        /// <summary>
        /// Runs when a setting reports Initialised and rebuilds its combo from that setting's
        /// Options, which may have changed, then selects the current value again.
        /// </summary>
        public void OnSetting_Initialised(object sender)
            => ControlHelper.InvokeIfRequired(this, () =>
            {
                if (sender is TrackedValue d)
                {
                    if (d == _settings.Enabled)
                    {
                        // Clearing also drops any "UNKNOWN" entry that OnSetting_ValueChanged may
                        // have inserted earlier.
                        EnabledCtl.Items.Clear();
                        EnabledCtl.Items.AddRange(_settings.Enabled.Options.Keys.ToArray());
                        EnabledCtl.SelectedIndex = 0;
                        OnSetting_ValueChanged(_settings.Enabled, _settings.Enabled.Value);
                    }
                    else if (d == _settings.ModeCode)
                    {
                        ModeCtl.Items.Clear();
                        ModeCtl.Items.AddRange(_settings.ModeCode.Options.Keys.ToArray());
                        // The re-sync is needed because SelectedIndex = 0 alone would show the
                        // first option and not the current value.
                        ModeCtl.SelectedIndex = 0;
                        OnSetting_ValueChanged(_settings.ModeCode, _settings.ModeCode.Value);
                    }
                    else if (d == _settings.TVGCode)
                    {
                        TVGCtl.Items.Clear();
                        TVGCtl.Items.AddRange(_settings.TVGCode.Options.Keys.ToArray());
                        TVGCtl.SelectedIndex = 0;
                        OnSetting_ValueChanged(_settings.TVGCode, _settings.TVGCode.Value);
                    }
                }
            });

        /// <summary>
        /// Handles user input from every control. The sender tells which setting to write, and
        /// every numeric value passes through RangeClip, so a setting is never assigned a value
        /// outside its range by this method.
        /// </summary>
        public void OnControl_InputChanged(object sender, EventArgs e)
        {
            // Set during programmatic updates; without this return, each display refresh would
            // write the same value back to the setting and raise another ValueChanged.
            if (_ignoreChange)
                return;
            // NumberBox branches compare against its NumericUpDown, which is the object the
            // comparisons expect as sender for those boxes.
            if (sender is Control s)
            {
                if (s == EnabledCtl)
                {
                    int i = EnabledCtl.SelectedIndex;
                    // If the selected item is the inserted "UNKNOWN" entry, TryGetValue below
                    // fails and the setting is left unchanged.
                    string? key = (string)EnabledCtl.Items[i];
                    if (EnabledOptions.TryGetValue(key, out var value))
                        _settings.Enabled.Value = value;
                }
                else if (s == ModeCtl)
                {
                    int i = ModeCtl.SelectedIndex;
                    string? key = (string)ModeCtl.Items[i];
                    if (_settings.ModeCode.Options.TryGetValue(key, out var value))
                        _settings.ModeCode.Value = value;
                }
                else if (s == TVGCtl)
                {
                    int i = TVGCtl.SelectedIndex;
                    string? key = (string)TVGCtl.Items[i];
                    if (_settings.TVGCode.Options.TryGetValue(key, out var value))
                        _settings.TVGCode.Value = value;
                }
                else if (s == PulseCyclesCtl.NumericUpDown)
                {
                    // The decimal is clamped into int range before the cast, because the box is
                    // unlimited and an explicit decimal-to-int conversion throws OverflowException
                    // outside that range.
                    int v = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, PulseCyclesCtl.Value));
                    // Example: if the limits are 1..20 and the user types 35, RangeClip returns
                    // the clipped value, and its ValueChanged then redraws the box with that
                    // value.
                    _settings.PulseCycles.Value = _settings.PulseCycles.RangeClip(v);
                }
                else if (s == PulseCyclesCtlBar)
                {
                    int v = PulseCyclesCtlBar.Value;
                    _settings.PulseCycles.Value = _settings.PulseCycles.RangeClip(v);
                }
                else if (s == GainCtl.NumericUpDown)
                {
                    int v = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, GainCtl.Value));
                    // The reverse shift undoes the GainShift applied on display, so the setting
                    // stores the raw gain and not the figure the user sees.
                    v = DataHelper.GainReverseShift(v);
                    _settings.Gain.Value = _settings.Gain.RangeClip(v);
                }
                else if (s == GainCtlBar)
                {
                    int v = GainCtlBar.Value;
                    v = DataHelper.GainReverseShift(v);
                    _settings.Gain.Value = _settings.Gain.RangeClip(v);
                }
                else if (s == ThresholdCtl.NumericUpDown)
                {
                    int v = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, ThresholdCtl.Value));
                    _settings.Threshold.Value = _settings.Threshold.RangeClip(v);
                }
                else if (s == ThresholdCtlBar)
                {
                    int v = ThresholdCtlBar.Value;
                    _settings.Threshold.Value = _settings.Threshold.RangeClip(v);
                }
                else if (s == FrequencyCtl.NumericUpDown)
                {
                    int v = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, FrequencyCtl.Value));
                    _settings.Frequency_kHz.Value = _settings.Frequency_kHz.RangeClip(v);
                }
                else if (s == DraftCtl.NumericUpDown)
                {
                    // The box holds metres or feet depending on DistanceUnit; the value becomes
                    // metres first and then millimetres.
                    double v = (double)DraftCtl.Value;
                    if (ProgramSettings.DistanceUnit is ProgramSettings.DistanceUnits.FEET)
                    {
                        v = DataHelper.Feet_To_Metres(v);
                    }
                    // Example in metres: 1.25 times 1000 gives 1250, stored as 1250 mm. The cast
                    // truncates toward zero, and the clamp keeps the double inside int range
                    // before the cast.
                    int i = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, v * 1000.0));
                    _settings.Draft_mm.Value = _settings.Draft_mm.RangeClip(i);
                }
                else if (s == IndexCtl.NumericUpDown)
                {
                    double v = (double)IndexCtl.Value;
                    if (ProgramSettings.DistanceUnit is ProgramSettings.DistanceUnits.FEET)
                    {
                        v = DataHelper.Feet_To_Metres(v);
                    }
                    int i = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, v * 1000.0));
                    _settings.Index_mm.Value = _settings.Index_mm.RangeClip(i);
                }
                else if (s == BlankingCtl.NumericUpDown)
                {
                    double v = (double)BlankingCtl.Value;
                    if (ProgramSettings.DistanceUnit is ProgramSettings.DistanceUnits.FEET)
                    {
                        v = DataHelper.Feet_To_Metres(v);
                    }
                    int i = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, v * 1000.0));
                    _settings.Blanking_mm.Value = _settings.Blanking_mm.RangeClip(i);
                }
            }
        }

        /// <summary>
        /// Pushes a setting's value into its control(s). The runtime type of value must match (bool
        /// for Enabled, char for mode and TVG, int for the rest), or the branch is skipped
        /// silently. Out-of-range numbers are logged as warnings but still displayed.
        /// </summary>
        public void OnSetting_ValueChanged(object sender, object value)
            => ControlHelper.InvokeIfRequired(this, () =>
            {
                if (sender is TrackedValue t)
                {
                    if (t == _settings.Enabled && value is bool e)
                    {
                        // Reverse lookup by value; if no option maps to e, FirstOrDefault yields a
                        // null key and IndexOf returns -1.
                        string? key = EnabledOptions.FirstOrDefault(x => x.Value == e).Key;
                        int i = EnabledCtl.Items.IndexOf(key);
                        // An unmatched value is shown as "UNKNOWN" at index 0 rather than as a
                        // wrong option.
                        if (i == -1)
                        {
                            MessageLog.Write(MessageLog.Level.WARNING, 
                                $"{_settings.Enabled.Name} value ({e}) OOB.");
                            // The entry is inserted only when it is not already at index 0, so
                            // repeated unmatched values do not stack duplicates; it stays until
                            // the list is rebuilt.
                            if (EnabledCtl.Items.IndexOf("UNKNOWN") != 0)
                            {
                                EnabledCtl.Items.Insert(0, "UNKNOWN");
                            }
                            i = 0;
                        }
                        // This bracket makes the SelectedIndex change count as programmatic, so
                        // OnControl_InputChanged ignores it even if a selection event fires.
                        _ignoreChange = true;
                        EnabledCtl.SelectedIndex = i;
                        _ignoreChange = false;
                    }
                    else if (t == _settings.ModeCode && value is char m)
                    {
                        string? key = _settings.ModeCode.Options.FirstOrDefault(x => x.Value == m).Key;
                        int i = ModeCtl.Items.IndexOf(key);
                        if (i == -1)
                        {
                            MessageLog.Write(MessageLog.Level.WARNING, 
                                $"{_settings.ModeCode.Name} value ({m}) OOB.");
                            if (ModeCtl.Items.IndexOf("UNKNOWN") != 0)
                            {
                                ModeCtl.Items.Insert(0, "UNKNOWN");
                            }
                            i = 0;
                        }
                        _ignoreChange = true;
                        ModeCtl.SelectedIndex = i;
                        _ignoreChange = false;
                    }
                    else if (t == _settings.TVGCode && value is char tvg)
                    {
                        string? key = _settings.TVGCode.Options.FirstOrDefault(x => x.Value == tvg).Key;
                        int i = TVGCtl.Items.IndexOf(key);
                        if (i == -1)
                        {
                            MessageLog.Write(MessageLog.Level.WARNING, 
                                $"{_settings.TVGCode.Name} value ({tvg}) OOB.");
                            if (TVGCtl.Items.IndexOf("UNKNOWN") != 0)
                            {
                                TVGCtl.Items.Insert(0, "UNKNOWN");
                            }
                            i = 0;
                        }
                        _ignoreChange = true;
                        TVGCtl.SelectedIndex = i;
                        _ignoreChange = false;
                    }
                    else if (t == _settings.PulseCycles && value is int pc)
                    {
                        // The range check only decides whether a warning is logged; the value is
                        // displayed either way.
                        if (!_settings.PulseCycles.CheckRange(pc))
                        {
                            MessageLog.Write(MessageLog.Level.WARNING,
                                $"{_settings.PulseCycles.Name} value ({pc}) OOB.");
                        }
                        _ignoreChange             = true;
                        // The box is unlimited, so any int is accepted; the bar cannot take such
                        // values and is clamped instead.
                        PulseCyclesCtl.Value      = pc;
                        // Setting a TrackBar value outside its limits throws
                        // ArgumentOutOfRangeException, hence the helper.
                        SafeSetTrackbarValue(PulseCyclesCtlBar, pc);
                        _ignoreChange             = false;
                    }
                    else if (t == _settings.Gain && value is int g)
                    {
                        // The range check uses the raw gain, but the warning text and both
                        // controls use the shifted value gs.
                        int gs = DataHelper.GainShift(g);
                        if (!_settings.Gain.CheckRange(g))
                        {
                            MessageLog.Write(MessageLog.Level.WARNING,
                                $"{_settings.Gain.Name} value ({gs}) OOB.");
                        }
                        _ignoreChange      = true;
                        GainCtl.Value      = gs;
                        SafeSetTrackbarValue(GainCtlBar, gs);
                        _ignoreChange      = false;
                    }
                    else if (t == _settings.Threshold && value is int th)
                    {
                        if (!_settings.Threshold.CheckRange(th))
                        {
                            MessageLog.Write(MessageLog.Level.WARNING,
                                $"{_settings.Threshold.Name} value ({th}) OOB.");
                        }
                        _ignoreChange          = true;
                        ThresholdCtl.Value     = th;
                        SafeSetTrackbarValue(ThresholdCtlBar, th);
                        _ignoreChange          = false;
                    }
                    else if (t == _settings.Frequency_kHz && value is int f)
                    {
                        if (!_settings.Frequency_kHz.CheckRange(f))
                        {
                            MessageLog.Write(MessageLog.Level.WARNING,
                                $"{_settings.Frequency_kHz.Name} value ({f}) OOB.");
                        }
                        _ignoreChange          = true;
                        FrequencyCtl.Value     = f;
                        _ignoreChange          = false;
                    }
                    else if (t == _settings.Draft_mm && value is int d)
                    {
                        // The setting holds millimetres: 2500 mm gives 2.5 m, which is then
                        // converted to feet when that unit is active.
                        double v = d * 0.001;
                        if (ProgramSettings.DistanceUnit is ProgramSettings.DistanceUnits.FEET)
                        {
                            // The converted value is what appears in the box and in the warning
                            // text; the range check below still uses the raw millimetres.
                            v = DataHelper.Metres_To_Feet(v, 0.01, 2);
                        }
                        // The check uses the stored millimetre value, so the result is the same in
                        // either display unit.
                        if (!_settings.Draft_mm.CheckRange(d))
                        {
                            MessageLog.Write(MessageLog.Level.WARNING,
                                $"{_settings.Draft_mm.Name} value ({v}) OOB.");
                        }
                        _ignoreChange     = true;
                        DraftCtl.Value    = (decimal)v;
                        _ignoreChange     = false;
                    }
                    else if (t == _settings.Index_mm && value is int i)
                    {
                        double v = i * 0.001;
                        if (ProgramSettings.DistanceUnit is ProgramSettings.DistanceUnits.FEET)
                        {
                            v = DataHelper.Metres_To_Feet(v, 0.01, 2);
                        }
                        if (!_settings.Index_mm.CheckRange(i))
                        {
                            MessageLog.Write(MessageLog.Level.WARNING,
                                $"{_settings.Index_mm.Name} value ({v}) OOB.");
                        }
                        _ignoreChange    = true;
                        IndexCtl.Value   = (decimal)v;
                        _ignoreChange    = false;
                    }
                    else if (t == _settings.Blanking_mm && value is int b)
                    {
                        double v = b * 0.001;
                        if (ProgramSettings.DistanceUnit is ProgramSettings.DistanceUnits.FEET)
                        {
                            v = DataHelper.Metres_To_Feet(v, 0.01, 2);
                        }
                        if (!_settings.Blanking_mm.CheckRange(b))
                        {
                            MessageLog.Write(MessageLog.Level.WARNING,
                                $"{_settings.Blanking_mm.Name} value ({v}) OOB.");
                        }
                        _ignoreChange      = true;
                        BlankingCtl.Value  = (decimal)v;
                        _ignoreChange      = false;
                    }
                }
            });

        /// <summary>
        /// Shows live dyno values in the pulse cycles, gain and threshold controls while the device
        /// mode is not 'm'. The settings themselves are not touched, and _ignoreChange keeps the
        /// displayed values from being written back.
        /// </summary>
        public void OnDynoSetting_ValueChanged(object sender, object value)
            => ControlHelper.InvokeIfRequired(this, () =>
            {
                // In mode 'm' these controls show the editable stored settings, so dyno updates
                // are dropped.
                if (_settings.ModeCode.DeviceValue is 'm')
                    return;
                if (sender == _settings.DynoPulseCycles && value is int pc)
                {
                    _ignoreChange             = true;
                    PulseCyclesCtl.Value      = pc;
                    SafeSetTrackbarValue(PulseCyclesCtlBar, pc);
                    _ignoreChange             = false;
                    // The flag records that a readout now differs from its stored setting, so
                    // OnModeSetting_DeviceValueChanged restores the stored value later.
                    _fDynoDisplayed           = true;
                }
                else if (sender == _settings.DynoGain && value is int g)
                {
                    g                         = DataHelper.GainShift(g);
                    _ignoreChange             = true;
                    GainCtl.Value             = g;
                    SafeSetTrackbarValue(GainCtlBar, g);
                    _ignoreChange             = false;
                    _fDynoDisplayed           = true;
                }
                else if (sender == _settings.DynoThreshold && value is int th)
                {
                    _ignoreChange             = true;
                    ThresholdCtl.Value        = th;
                    SafeSetTrackbarValue(ThresholdCtlBar, th);
                    _ignoreChange             = false;
                    _fDynoDisplayed           = true;
                }
            });

        /// <summary>
        /// Restores the stored pulse cycles, gain and threshold into their controls once the device
        /// reports mode 'm', but only if a dyno value had replaced one of them.
        /// </summary>
        public void OnModeSetting_DeviceValueChanged(object sender, object value)
        {
            if (!_fDynoDisplayed)
                return;
            // Other device modes keep the dyno readouts and the flag as they are.
            if (value is char c && c == 'm')
            {
                _fDynoDisplayed  = false;
                // Each call goes through OnSetting_ValueChanged, so the gain shift, range warnings
                // and track-bar clamping apply just as they do for a normal update.
                OnSetting_ValueChanged(_settings.PulseCycles, _settings.PulseCycles.Value);
                OnSetting_ValueChanged(_settings.Gain, _settings.Gain.Value);
                OnSetting_ValueChanged(_settings.Threshold, _settings.Threshold.Value);
            }
        }

        /// <summary>
        /// Clamps to the bar's limits before assigning. Example: with a range of 0..100, a value of
        /// 120 sets the bar to 100 and a value of -5 sets it to 0.
        /// </summary>
        private void SafeSetTrackbarValue(TrackBar trackBar, int value)
        {
            if (value < trackBar.Minimum)
            {
                trackBar.Value = trackBar.Minimum;
            }
            else if (value > trackBar.Maximum)
            {
                trackBar.Value = trackBar.Maximum;
            }
            else
            {
                trackBar.Value = value;
            }
        }

		/// <summary>
		/// Disposes components, if present, before the base class releases the control and its
		/// children.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
            base.Dispose(disposing);
		}

        /// <summary>
        /// Creates and lays out all child controls: Border holds Card plus the two top-docked
        /// headers, and Card holds a 15-row, two-column Grid with labels on the left and inputs on
        /// the right. The 3-pixel rows 1 and 9 hold the separators, and each track bar spans both
        /// columns under its number box. The ranges and decimals set here are replaced by the Bind
        /// methods.
        /// </summary>
        private void InitializeComponent()
		{
			EnabledCtl               = new ComboBox();
			ThresholdLabel           = new Label();
			ModeCtl                  = new ComboBox();
			PulseCyclesCtl            = new NumberBox();
			PulseCyclesCtlBar         = new TrackBar();
			GainCtl                   = new NumberBox();
			GainCtlBar                = new TrackBar();
			ThresholdCtl              = new NumberBox();
			ThresholdCtlBar           = new TrackBar();
			TVGLabel                 = new Label();
			FrequencyLabel           = new Label();
			BlankingLabel            = new Label();
			DraftLabel               = new Label();
			IndexLabel               = new Label();
			TVGCtl                   = new ComboBox();
			FrequencyCtl             = new NumberBox();
			BlankingCtl              = new NumberBox();
			DraftCtl                 = new NumberBox();
			IndexCtl                 = new NumberBox();
			HeaderLabel              = new Label();
			EnabledLabel             = new Label();
			ModeLabel                = new Label();
			PulseCyclesLabel          = new Label();
			GainLabel                = new Label();
			Border                   = new Panel();
			Card                     = new Panel();
			Grid                     = new TableLayoutPanel();
			Sep1                     = new Panel();
			Sep2                     = new Panel();
			Header                   = new Panel();
			AltHeader                = new Panel();
			HeaderTable              = new TableLayoutPanel();
			LeftHeaderBtnBg          = new Panel();
			LeftHeaderBtn            = new Button();
			RightHeaderBtnBg         = new Panel();
			RightHeaderBtn           = new Button();
			((ISupportInitialize)PulseCyclesCtl).BeginInit();
			((ISupportInitialize)PulseCyclesCtlBar).BeginInit();
			((ISupportInitialize)GainCtl).BeginInit();
			((ISupportInitialize)GainCtlBar).BeginInit();
			((ISupportInitialize)ThresholdCtl).BeginInit();
			((ISupportInitialize)ThresholdCtlBar).BeginInit();
			((ISupportInitialize)FrequencyCtl).BeginInit();
			((ISupportInitialize)BlankingCtl).BeginInit();
			((ISupportInitialize)DraftCtl).BeginInit();
			((ISupportInitialize)IndexCtl).BeginInit();
			Border.SuspendLayout();
			Card.SuspendLayout();
			Grid.SuspendLayout();
			Header.SuspendLayout();
			AltHeader.SuspendLayout();
			HeaderTable.SuspendLayout();
			LeftHeaderBtnBg.SuspendLayout();
			RightHeaderBtnBg.SuspendLayout();
			SuspendLayout();
			// 
			// EnabledCtl
			// 
			EnabledCtl.Dock               = DockStyle.Top;
			EnabledCtl.DropDownStyle      = ComboBoxStyle.DropDownList;
			EnabledCtl.FormattingEnabled  = true;
			EnabledCtl.Location           = new Point(783, 16);
			EnabledCtl.Margin             = new Padding(0, 8, 0, 8);
			EnabledCtl.Name               = "EnabledCtl";
			EnabledCtl.Size               = new Size(776, 36);
			EnabledCtl.TabIndex           = 1;
			// 
			// ThresholdLabel
			// 
			ThresholdLabel.AutoSize   = true;
			ThresholdLabel.BackColor  = Color.Transparent;
			ThresholdLabel.Dock       = DockStyle.Fill;
			ThresholdLabel.Location   = new Point(8, 311);
			ThresholdLabel.Margin     = new Padding(0);
			ThresholdLabel.Name       = "ThresholdLabel";
			ThresholdLabel.Size       = new Size(775, 50);
			ThresholdLabel.TabIndex   = 5;
			ThresholdLabel.Text       = "Threshold (%):";
			ThresholdLabel.TextAlign  = ContentAlignment.MiddleLeft;
			// 
			// ModeCtl
			// 
			ModeCtl.Dock              = DockStyle.Top;
			ModeCtl.DropDownStyle     = ComboBoxStyle.DropDownList;
			ModeCtl.FormattingEnabled = true;
			ModeCtl.Location          = new Point(783, 69);
			ModeCtl.Margin            = new Padding(0, 8, 0, 8);
			ModeCtl.Name              = "ModeCtl";
			ModeCtl.Size              = new Size(776, 36);
			ModeCtl.TabIndex          = 6;
			// 
			// PulseCyclesCtl
			// 
			PulseCyclesCtl.AutoSize        = true;
			PulseCyclesCtl.DecimalPlaces    = 0;
			PulseCyclesCtl.Dock             = DockStyle.Bottom;
			PulseCyclesCtl.Font             = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
			PulseCyclesCtl.Increment        = new decimal(new int[] { 1, 0, 0, 0 });
			PulseCyclesCtl.Location         = new Point(783, 119);
			PulseCyclesCtl.Margin           = new Padding(0, 8, 0, 8);
			PulseCyclesCtl.Maximum          = new decimal(new int[] { 100, 0, 0, 0 });
			PulseCyclesCtl.MaximumSize      = new Size(0, 66);
			PulseCyclesCtl.Minimum          = new decimal(new int[] { 0, 0, 0, 0 });
			PulseCyclesCtl.Name             = "PulseCyclesCtl";
			PulseCyclesCtl.Size             = new Size(776, 34);
			PulseCyclesCtl.TabIndex         = 7;
			PulseCyclesCtl.Value            = new decimal(new int[] { 0, 0, 0, 0 });
			// 
			// PulseCyclesCtlBar
			// 
			PulseCyclesCtlBar.BackColor = Color.White;
			Grid.SetColumnSpan(PulseCyclesCtlBar, 2);
			PulseCyclesCtlBar.Dock      = DockStyle.Bottom;
			PulseCyclesCtlBar.Location  = new Point(8, 169);
			PulseCyclesCtlBar.Margin    = new Padding(0, 8, 0, 8);
			PulseCyclesCtlBar.Name      = "PulseCyclesCtlBar";
			PulseCyclesCtlBar.Size      = new Size(1551, 34);
			PulseCyclesCtlBar.TabIndex  = 10;
			// 
			// GainCtl
			// 
			GainCtl.AutoSize        = true;
			GainCtl.DecimalPlaces    = 0;
			GainCtl.Dock             = DockStyle.Bottom;
			GainCtl.Font             = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
			GainCtl.Increment        = new decimal(new int[] { 1, 0, 0, 0 });
			GainCtl.Location         = new Point(783, 219);
			GainCtl.Margin           = new Padding(0, 8, 0, 8);
			GainCtl.Maximum          = new decimal(new int[] { 100, 0, 0, 0 });
			GainCtl.MaximumSize      = new Size(0, 66);
			GainCtl.Minimum          = new decimal(new int[] { 0, 0, 0, 0 });
			GainCtl.Name             = "GainCtl";
			GainCtl.Size             = new Size(776, 34);
			GainCtl.TabIndex         = 8;
			GainCtl.Value            = new decimal(new int[] { 0, 0, 0, 0 });
			// 
			// GainCtlBar
			// 
			GainCtlBar.BackColor = Color.White;
			Grid.SetColumnSpan(GainCtlBar, 2);
			GainCtlBar.Dock      = DockStyle.Bottom;
			GainCtlBar.Location  = new Point(8, 269);
			GainCtlBar.Margin    = new Padding(0, 8, 0, 8);
			GainCtlBar.Name      = "GainCtlBar";
			GainCtlBar.Size      = new Size(1551, 34);
			GainCtlBar.TabIndex  = 11;
			// 
			// ThresholdCtl
			// 
			ThresholdCtl.AutoSize        = true;
			ThresholdCtl.DecimalPlaces    = 0;
			ThresholdCtl.Dock             = DockStyle.Bottom;
			ThresholdCtl.Font             = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
			ThresholdCtl.Increment        = new decimal(new int[] { 1, 0, 0, 0 });
			ThresholdCtl.Location         = new Point(783, 319);
			ThresholdCtl.Margin           = new Padding(0, 8, 0, 8);
			ThresholdCtl.Maximum          = new decimal(new int[] { 100, 0, 0, 0 });
			ThresholdCtl.MaximumSize      = new Size(0, 66);
			ThresholdCtl.Minimum          = new decimal(new int[] { 0, 0, 0, 0 });
			ThresholdCtl.Name             = "ThresholdCtl";
			ThresholdCtl.Size             = new Size(776, 34);
			ThresholdCtl.TabIndex         = 9;
			ThresholdCtl.Value            = new decimal(new int[] { 0, 0, 0, 0 });
			// 
			// ThresholdCtlBar
			// 
			ThresholdCtlBar.BackColor = Color.White;
			Grid.SetColumnSpan(ThresholdCtlBar, 2);
			ThresholdCtlBar.Dock      = DockStyle.Bottom;
			ThresholdCtlBar.Location  = new Point(8, 369);
			ThresholdCtlBar.Margin    = new Padding(0, 8, 0, 8);
			ThresholdCtlBar.Name      = "ThresholdCtlBar";
			ThresholdCtlBar.Size      = new Size(1551, 34);
			ThresholdCtlBar.TabIndex  = 12;
			// 
			// TVGLabel
			// 
			TVGLabel.AutoSize   = true;
			TVGLabel.BackColor  = Color.Transparent;
			TVGLabel.Dock       = DockStyle.Fill;
			TVGLabel.Location   = new Point(8, 414);
			TVGLabel.Margin     = new Padding(0);
			TVGLabel.Name       = "TVGLabel";
			TVGLabel.Size       = new Size(775, 50);
			TVGLabel.TabIndex   = 6;
			TVGLabel.Text       = "TVG:";
			TVGLabel.TextAlign  = ContentAlignment.MiddleLeft;
			// 
			// FrequencyLabel
			// 
			FrequencyLabel.AutoSize   = true;
			FrequencyLabel.BackColor  = Color.Transparent;
			FrequencyLabel.Dock       = DockStyle.Fill;
			FrequencyLabel.Location   = new Point(8, 464);
			FrequencyLabel.Margin     = new Padding(0);
			FrequencyLabel.Name       = "FrequencyLabel";
			FrequencyLabel.Size       = new Size(775, 50);
			FrequencyLabel.TabIndex   = 7;
			FrequencyLabel.Text       = "Frequency (kHz):";
			FrequencyLabel.TextAlign  = ContentAlignment.MiddleLeft;
			// 
			// BlankingLabel
			// 
			BlankingLabel.AutoSize   = true;
			BlankingLabel.BackColor  = Color.Transparent;
			BlankingLabel.Dock       = DockStyle.Fill;
			BlankingLabel.Location   = new Point(8, 514);
			BlankingLabel.Margin     = new Padding(0);
			BlankingLabel.Name       = "BlankingLabel";
			BlankingLabel.Size       = new Size(775, 50);
			BlankingLabel.TabIndex   = 8;
			BlankingLabel.Text       = "Blanking:";
			BlankingLabel.TextAlign  = ContentAlignment.MiddleLeft;
			// 
			// DraftLabel
			// 
			DraftLabel.AutoSize   = true;
			DraftLabel.BackColor  = Color.Transparent;
			DraftLabel.Dock       = DockStyle.Fill;
			DraftLabel.Location   = new Point(8, 564);
			DraftLabel.Margin     = new Padding(0);
			DraftLabel.Name       = "DraftLabel";
			DraftLabel.Size       = new Size(775, 50);
			DraftLabel.TabIndex   = 9;
			DraftLabel.Text       = "Draft:";
			DraftLabel.TextAlign  = ContentAlignment.MiddleLeft;
			// 
			// IndexLabel
			// 
			IndexLabel.AutoSize   = true;
			IndexLabel.BackColor  = Color.Transparent;
			IndexLabel.Dock       = DockStyle.Fill;
			IndexLabel.Location   = new Point(8, 614);
			IndexLabel.Margin     = new Padding(0);
			IndexLabel.Name       = "IndexLabel";
			IndexLabel.Size       = new Size(775, 50);
			IndexLabel.TabIndex   = 10;
			IndexLabel.Text       = "Index:";
			IndexLabel.TextAlign  = ContentAlignment.MiddleLeft;
			// 
			// TVGCtl
			// 
			TVGCtl.Dock              = DockStyle.Top;
			TVGCtl.DropDownStyle     = ComboBoxStyle.DropDownList;
			TVGCtl.FormattingEnabled = true;
			TVGCtl.Location          = new Point(783, 422);
			TVGCtl.Margin            = new Padding(0, 8, 0, 8);
			TVGCtl.Name              = "TVGCtl";
			TVGCtl.Size              = new Size(776, 36);
			TVGCtl.TabIndex          = 11;
			// 
			// FrequencyCtl
			// 
			FrequencyCtl.AutoSize        = true;
			FrequencyCtl.DecimalPlaces    = 0;
			FrequencyCtl.Dock             = DockStyle.Bottom;
			FrequencyCtl.Font             = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
			FrequencyCtl.Increment        = new decimal(new int[] { 1, 0, 0, 0 });
			FrequencyCtl.Location         = new Point(783, 472);
			FrequencyCtl.Margin           = new Padding(0, 8, 0, 8);
			FrequencyCtl.Maximum          = new decimal(new int[] { 100, 0, 0, 0 });
			FrequencyCtl.MaximumSize      = new Size(0, 66);
			FrequencyCtl.Minimum          = new decimal(new int[] { 0, 0, 0, 0 });
			FrequencyCtl.Name             = "FrequencyCtl";
			FrequencyCtl.Size             = new Size(776, 34);
			FrequencyCtl.TabIndex         = 12;
			FrequencyCtl.Value            = new decimal(new int[] { 0, 0, 0, 0 });
			// 
			// BlankingCtl
			// 
			BlankingCtl.AutoSize        = true;
			BlankingCtl.DecimalPlaces    = 0;
			BlankingCtl.Dock             = DockStyle.Bottom;
			BlankingCtl.Font             = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
			BlankingCtl.Increment        = new decimal(new int[] { 1, 0, 0, 0 });
			BlankingCtl.Location         = new Point(783, 522);
			BlankingCtl.Margin           = new Padding(0, 8, 0, 8);
			BlankingCtl.Maximum          = new decimal(new int[] { 100, 0, 0, 0 });
			BlankingCtl.MaximumSize      = new Size(0, 66);
			BlankingCtl.Minimum          = new decimal(new int[] { 0, 0, 0, 0 });
			BlankingCtl.Name             = "BlankingCtl";
			BlankingCtl.Size             = new Size(776, 34);
			BlankingCtl.TabIndex         = 13;
			BlankingCtl.Value            = new decimal(new int[] { 0, 0, 0, 0 });
			// 
			// DraftCtl
			// 
			DraftCtl.AutoSize        = true;
			DraftCtl.DecimalPlaces    = 0;
			DraftCtl.Dock             = DockStyle.Bottom;
			DraftCtl.Font             = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
			DraftCtl.Increment        = new decimal(new int[] { 1, 0, 0, 0 });
			DraftCtl.Location         = new Point(783, 572);
			DraftCtl.Margin           = new Padding(0, 8, 0, 8);
			DraftCtl.Maximum          = new decimal(new int[] { 100, 0, 0, 0 });
			DraftCtl.MaximumSize      = new Size(0, 66);
			DraftCtl.Minimum          = new decimal(new int[] { 0, 0, 0, 0 });
			DraftCtl.Name             = "DraftCtl";
			DraftCtl.Size             = new Size(776, 34);
			DraftCtl.TabIndex         = 14;
			DraftCtl.Value            = new decimal(new int[] { 0, 0, 0, 0 });
			// 
			// IndexCtl
			// 
			IndexCtl.AutoSize        = true;
			IndexCtl.DecimalPlaces    = 0;
			IndexCtl.Dock             = DockStyle.Bottom;
			IndexCtl.Font             = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
			IndexCtl.Increment        = new decimal(new int[] { 1, 0, 0, 0 });
			IndexCtl.Location         = new Point(783, 622);
			IndexCtl.Margin           = new Padding(0, 8, 0, 8);
			IndexCtl.Maximum          = new decimal(new int[] { 100, 0, 0, 0 });
			IndexCtl.MaximumSize      = new Size(0, 66);
			IndexCtl.Minimum          = new decimal(new int[] { 0, 0, 0, 0 });
			IndexCtl.Name             = "IndexCtl";
			IndexCtl.Size             = new Size(776, 34);
			IndexCtl.TabIndex         = 15;
			IndexCtl.Value            = new decimal(new int[] { 0, 0, 0, 0 });
			// 
			// HeaderLabel
			// 
			HeaderLabel.BackColor  = Color.Transparent;
			HeaderLabel.Dock       = DockStyle.Fill;
			HeaderLabel.Font       = new Font("Segoe UI", 20F, FontStyle.Bold, GraphicsUnit.Pixel);
			HeaderLabel.ForeColor  = Color.White;
			HeaderLabel.Location   = new Point(16, 0);
			HeaderLabel.Margin     = new Padding(0);
			HeaderLabel.Name       = "HeaderLabel";
			HeaderLabel.Size       = new Size(1551, 50);
			HeaderLabel.TabIndex   = 0;
			HeaderLabel.Text       = "??? Frequency Settings";
			HeaderLabel.TextAlign  = ContentAlignment.MiddleLeft;
			// 
			// EnabledLabel
			// 
			EnabledLabel.AutoSize   = true;
			EnabledLabel.BackColor  = Color.Transparent;
			EnabledLabel.Dock       = DockStyle.Fill;
			EnabledLabel.Location   = new Point(8, 8);
			EnabledLabel.Margin     = new Padding(0);
			EnabledLabel.Name       = "EnabledLabel";
			EnabledLabel.Size       = new Size(775, 50);
			EnabledLabel.TabIndex   = 0;
			EnabledLabel.Text       = "Enabled:";
			EnabledLabel.TextAlign  = ContentAlignment.MiddleLeft;
			// 
			// ModeLabel
			// 
			ModeLabel.AutoSize   = true;
			ModeLabel.BackColor  = Color.Transparent;
			ModeLabel.Dock       = DockStyle.Fill;
			ModeLabel.Location   = new Point(8, 61);
			ModeLabel.Margin     = new Padding(0);
			ModeLabel.Name       = "ModeLabel";
			ModeLabel.Size       = new Size(775, 50);
			ModeLabel.TabIndex   = 1;
			ModeLabel.Text       = "Mode:";
			ModeLabel.TextAlign  = ContentAlignment.MiddleLeft;
			// 
			// PulseCyclesLabel
			// 
			PulseCyclesLabel.AutoSize   = true;
			PulseCyclesLabel.BackColor  = Color.Transparent;
			PulseCyclesLabel.Dock       = DockStyle.Fill;
			PulseCyclesLabel.Location   = new Point(8, 111);
			PulseCyclesLabel.Margin     = new Padding(0);
			PulseCyclesLabel.Name       = "PulseCyclesLabel";
			PulseCyclesLabel.Size       = new Size(775, 50);
			PulseCyclesLabel.TabIndex   = 3;
			PulseCyclesLabel.Text       = "Pulse Cycles:";
			PulseCyclesLabel.TextAlign  = ContentAlignment.MiddleLeft;
			// 
			// GainLabel
			// 
			GainLabel.AutoSize   = true;
			GainLabel.BackColor  = Color.Transparent;
			GainLabel.Dock       = DockStyle.Fill;
			GainLabel.Location   = new Point(8, 211);
			GainLabel.Margin     = new Padding(0);
			GainLabel.Name       = "GainLabel";
			GainLabel.Size       = new Size(775, 50);
			GainLabel.TabIndex   = 4;
			GainLabel.Text       = "Gain (%):";
			GainLabel.TextAlign  = ContentAlignment.MiddleLeft;
			// 
			// Border
			// 
			Border.AutoSize   = true;
			Border.BackColor  = SystemColors.ControlLight;
			Border.Controls.Add(Card);
			Border.Controls.Add(Header);
			Border.Controls.Add(AltHeader);
			Border.Dock     = DockStyle.Fill;
			Border.Location = new Point(0, 0);
			Border.Margin   = new Padding(0, 0, 0, 8);
			Border.Name     = "Border";
			Border.Padding  = new Padding(2);
			Border.Size     = new Size(1571, 776);
			Border.TabIndex = 3;
			// 
			// Card
			// 
			Card.AutoSize   = true;
			Card.BackColor  = Color.White;
			Card.Controls.Add(Grid);
			Card.Dock      = DockStyle.Fill;
			Card.Location  = new Point(2, 102);
			Card.Margin    = new Padding(0);
			Card.Name      = "Card";
			Card.Size      = new Size(1567, 672);
			Card.TabIndex  = 0;
			// 
			// Grid
			// 
			Grid.AutoSize = true;
			Grid.BackColor = Color.Transparent;
			Grid.ColumnCount = 2;
			Grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			Grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			Grid.Controls.Add(EnabledLabel, 0, 0);
			Grid.Controls.Add(Sep1, 0, 1);
			Grid.Controls.Add(ModeLabel, 0, 2);
			Grid.Controls.Add(PulseCyclesLabel, 0, 3);
			Grid.Controls.Add(GainLabel, 0, 5);
			Grid.Controls.Add(ThresholdLabel, 0, 7);
			Grid.Controls.Add(Sep2, 0, 9);
			Grid.Controls.Add(TVGLabel, 0, 10);
			Grid.Controls.Add(FrequencyLabel, 0, 11);
			Grid.Controls.Add(BlankingLabel, 0, 12);
			Grid.Controls.Add(DraftLabel, 0, 13);
			Grid.Controls.Add(IndexLabel, 0, 14);
			Grid.Controls.Add(EnabledCtl, 1, 0);
			Grid.Controls.Add(ModeCtl, 1, 2);
			Grid.Controls.Add(PulseCyclesCtl, 1, 3);
			Grid.Controls.Add(PulseCyclesCtlBar, 0, 4);
			Grid.Controls.Add(GainCtl, 1, 5);
			Grid.Controls.Add(GainCtlBar, 0, 6);
			Grid.Controls.Add(ThresholdCtl, 1, 7);
			Grid.Controls.Add(ThresholdCtlBar, 0, 8);
			Grid.Controls.Add(TVGCtl, 1, 10);
			Grid.Controls.Add(FrequencyCtl, 1, 11);
			Grid.Controls.Add(BlankingCtl, 1, 12);
			Grid.Controls.Add(DraftCtl, 1, 13);
			Grid.Controls.Add(IndexCtl, 1, 14);
			Grid.Dock = DockStyle.Fill;
			Grid.Location = new Point(0, 0);
			Grid.Margin = new Padding(0);
			Grid.Name = "Grid";
			Grid.Padding = new Padding(8);
			Grid.RowCount = 15;
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 3F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 3F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			Grid.Size = new Size(1567, 672);
			Grid.TabIndex = 0;
			// 
			// Sep1
			// 
			Sep1.AutoSize = true;
			Sep1.BackColor = SystemColors.ControlLight;
			Grid.SetColumnSpan(Sep1, 2);
			Sep1.Dock = DockStyle.Fill;
			Sep1.Location = new Point(8, 58);
			Sep1.Margin = new Padding(0);
			Sep1.Name = "Sep1";
			Sep1.Size = new Size(1551, 3);
			Sep1.TabIndex = 16;
			// 
			// Sep2
			// 
			Sep2.AutoSize = true;
			Sep2.BackColor = SystemColors.ControlLight;
			Grid.SetColumnSpan(Sep2, 2);
			Sep2.Dock = DockStyle.Fill;
			Sep2.Location = new Point(8, 411);
			Sep2.Margin = new Padding(0);
			Sep2.Name = "Sep2";
			Sep2.Size = new Size(1551, 3);
			Sep2.TabIndex = 17;
			// 
			// Header
			// 
			Header.BackColor = Color.FromArgb(41, 87, 159);
			Header.Controls.Add(HeaderLabel);
			Header.Dock = DockStyle.Top;
			Header.Location = new Point(2, 52);
			Header.Margin = new Padding(0);
			Header.Name = "Header";
			Header.Padding = new Padding(16, 0, 0, 0);
			Header.Size = new Size(1567, 50);
			Header.TabIndex = 1;
			// 
			// AltHeader
			// 
			AltHeader.AutoSize = true;
			AltHeader.BackColor = Color.FromArgb(41, 87, 159);
			AltHeader.Controls.Add(HeaderTable);
			AltHeader.Dock = DockStyle.Top;
			AltHeader.Location = new Point(2, 2);
			AltHeader.Margin = new Padding(0);
			AltHeader.Name = "AltHeader";
			AltHeader.Size = new Size(1567, 50);
			AltHeader.TabIndex = 2;
			// 
			// HeaderTable
			// 
			HeaderTable.AutoSize = true;
			HeaderTable.ColumnCount = 2;
			HeaderTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			HeaderTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			HeaderTable.Controls.Add(LeftHeaderBtnBg, 0, 0);
			HeaderTable.Controls.Add(RightHeaderBtnBg, 1, 0);
			HeaderTable.Dock = DockStyle.Fill;
			HeaderTable.Location = new Point(0, 0);
			HeaderTable.Margin = new Padding(0);
			HeaderTable.Name = "HeaderTable";
			HeaderTable.RowCount = 1;
			HeaderTable.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
			HeaderTable.Size = new Size(1567, 50);
			HeaderTable.TabIndex = 1;
			// 
			// LeftHeaderBtnBg
			// 
			LeftHeaderBtnBg.AutoSize = true;
			LeftHeaderBtnBg.Controls.Add(LeftHeaderBtn);
			LeftHeaderBtnBg.Dock = DockStyle.Fill;
			LeftHeaderBtnBg.Location = new Point(0, 0);
			LeftHeaderBtnBg.Margin = new Padding(0);
			LeftHeaderBtnBg.Name = "LeftHeaderBtnBg";
			LeftHeaderBtnBg.Size = new Size(783, 50);
			LeftHeaderBtnBg.TabIndex = 6;
			// 
			// LeftHeaderBtn
			// 
			LeftHeaderBtn.BackColor = SystemColors.ControlLight;
			LeftHeaderBtn.Dock = DockStyle.Fill;
			LeftHeaderBtn.FlatAppearance.BorderSize = 0;
			LeftHeaderBtn.FlatStyle = FlatStyle.Flat;
			LeftHeaderBtn.Font = new Font("Segoe UI", 20F, FontStyle.Bold, GraphicsUnit.Pixel);
			LeftHeaderBtn.ForeColor = Color.Black;
			LeftHeaderBtn.Location = new Point(0, 0);
			LeftHeaderBtn.Margin = new Padding(0);
			LeftHeaderBtn.Name = "LeftHeaderBtn";
			LeftHeaderBtn.Size = new Size(783, 50);
			LeftHeaderBtn.TabIndex = 1;
			LeftHeaderBtn.Text = "??? Frequency Settings";
			LeftHeaderBtn.UseVisualStyleBackColor = false;
			// 
			// RightHeaderBtnBg
			// 
			RightHeaderBtnBg.AutoSize = true;
			RightHeaderBtnBg.Controls.Add(RightHeaderBtn);
			RightHeaderBtnBg.Dock = DockStyle.Fill;
			RightHeaderBtnBg.Location = new Point(783, 0);
			RightHeaderBtnBg.Margin = new Padding(0);
			RightHeaderBtnBg.Name = "RightHeaderBtnBg";
			RightHeaderBtnBg.Size = new Size(784, 50);
			RightHeaderBtnBg.TabIndex = 5;
			// 
			// RightHeaderBtn
			// 
			RightHeaderBtn.AutoSize = true;
			RightHeaderBtn.BackColor = SystemColors.ControlLight;
			RightHeaderBtn.Dock = DockStyle.Fill;
			RightHeaderBtn.FlatAppearance.BorderSize = 0;
			RightHeaderBtn.FlatStyle = FlatStyle.Flat;
			RightHeaderBtn.Font = new Font("Segoe UI", 20F, FontStyle.Bold, GraphicsUnit.Pixel);
			RightHeaderBtn.ForeColor = Color.Black;
			RightHeaderBtn.Location = new Point(0, 0);
			RightHeaderBtn.Margin = new Padding(0);
			RightHeaderBtn.Name = "RightHeaderBtn";
			RightHeaderBtn.Size = new Size(784, 50);
			RightHeaderBtn.TabIndex = 1;
			RightHeaderBtn.Text = "??? Frequency Settings";
			RightHeaderBtn.UseVisualStyleBackColor = false;
			// 
			// ESSingleSettingsControl
			// 
			AutoScaleDimensions = new SizeF(11F, 28F);
			AutoScaleMode       = AutoScaleMode.Font;
			AutoSize            = true;
			Controls.Add(Border);
			Font                = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
			Margin              = new Padding(0);
			MaximumSize         = new Size(1571, 0);
			Name                = "ESSingleSettingsControl";
			Size                = new Size(1571, 776);
			((ISupportInitialize)PulseCyclesCtl).EndInit();
			((ISupportInitialize)PulseCyclesCtlBar).EndInit();
			((ISupportInitialize)GainCtl).EndInit();
			((ISupportInitialize)GainCtlBar).EndInit();
			((ISupportInitialize)ThresholdCtl).EndInit();
			((ISupportInitialize)ThresholdCtlBar).EndInit();
			((ISupportInitialize)FrequencyCtl).EndInit();
			((ISupportInitialize)BlankingCtl).EndInit();
			((ISupportInitialize)DraftCtl).EndInit();
			((ISupportInitialize)IndexCtl).EndInit();
			Border.ResumeLayout(false);
			Border.PerformLayout();
			Card.ResumeLayout(false);
			Card.PerformLayout();
			Grid.ResumeLayout(false);
			Grid.PerformLayout();
			Header.ResumeLayout(false);
			AltHeader.ResumeLayout(false);
			AltHeader.PerformLayout();
			HeaderTable.ResumeLayout(false);
			HeaderTable.PerformLayout();
			LeftHeaderBtnBg.ResumeLayout(false);
			RightHeaderBtnBg.ResumeLayout(false);
			RightHeaderBtnBg.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
