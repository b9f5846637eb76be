using System;
using System.Collections.Generic;
using System.Timers;


namespace GALLAREN.Settings
{
    // This delegate is called whenever the EmptyChanged event occurs.
    public delegate void EmptyChangedEvent(TrackedValue valueObj, bool empty);

    // This delegate is called whenever the ValueChanged event occurs.
    public delegate void ValueChangedEvent(TrackedValue valueObj, object value);

    // This delegate is called whenever the ValueCommitted event occurs.
    public delegate void ValueCommittedEvent(AppliedValue valueObj, object value);

    // This delegate is called whenever the Initialised event occurs.
    public delegate void InitialisedEvent(AppliedValue valueObj);


    /// <summary>
    /// A named value shown in the GUI, plus a flag telling whether the device has supplied it yet.
    /// </summary>
    public class TrackedValue
    {
        public readonly string Name;
        public readonly string Label;

        // True while no value is available from the device.
        // Initialise with default.
        private bool _empty;

        // Event triggered each time Empty is set.
        public event EmptyChangedEvent? EmptyChanged;

        public bool Empty
        {
            get => _empty;
            // Raises EmptyChanged on every assignment, even when the flag does not change.
            protected set
            {
                _empty = value;
                EmptyChanged?.Invoke(this, value);
            }
        }

        // Marks the value as unavailable.
        public void SetEmpty() => Empty = true;


        // Current value.
        private object _value;

        // Event triggered each time Value is set.
        public event ValueChangedEvent? ValueChanged;

        public object Value
        {
            get => _value;
            set
            {
                // Raises ValueChanged on every assignment, even when the value is equal to the old
                // one.
                _value = value;
                ValueChanged?.Invoke(this, value);
            }
        }


        /// <summary>
        /// Name and Label are the same string with this overload.
        /// </summary>
        public TrackedValue(string label, object defaultValue)
        {
            _empty = true;

            _value = defaultValue;

            Name = label;
            Label = label;
        }

        public TrackedValue(string name, string label, object defaultValue)
        {
            _empty = true;

            _value = defaultValue;

            Name = name;
            Label = label;
        }
    }


    /// <summary>
    /// A user-editable value that is committed after 1000ms without further edits. DeviceValue
    /// holds what the device last reported, and Value holds the pending GUI value.
    /// </summary>
    public class AppliedValue : TrackedValue
    {
        public AppliedValue(string label, object defaultValue)
            : base(label, defaultValue)
        {
            // 1000ms is for automatic commit (save-settings) after "inactivity" on setting change.
            _deviceValue = defaultValue;

            _commitTimer = new System.Timers.Timer();
            _commitTimer.Interval = 1000;
            _commitTimer.AutoReset = false;
            // The timer fires on a thread-pool thread, so ValueCommitted handlers that touch
            // controls must marshal to the UI thread. The value sent is the one current when the
            // timer fires, not when it started.
            _commitTimer.Elapsed += (s, e) => ValueCommitted?.Invoke(this, Value);
        } 
        public AppliedValue(string name, string label, object defaultValue)
            : base(name, label, defaultValue)
        {
            // 1000ms is for automatic commit (save-settings) after "inactivity" on setting change.
            _deviceValue = defaultValue;

            _commitTimer = new System.Timers.Timer();
            _commitTimer.Interval = 1000;
            _commitTimer.AutoReset = false;
            _commitTimer.Elapsed += (s, e) => ValueCommitted?.Invoke(this, Value);
        }


        // Value last read from the device.
        private object _deviceValue;  // <int, string, ...>

        private readonly System.Timers.Timer _commitTimer;

        // Event triggered each time DeviceValue is set.
        public event ValueChangedEvent? DeviceValueChanged;

        /// <summary>
        /// Setting this from a device read syncs the GUI value without starting a commit.
        /// Base.Value is written directly, bypassing the timer logic in the new Value.
        /// </summary>
        public object DeviceValue
        {
            get => _deviceValue;
            set
            {
                _deviceValue = value;
                DeviceValueChanged?.Invoke(this, value);

                // Update GUI values only if they're not the same.
                if (!Value.Equals(value))
                {
                    base.Value = value;
                }
            }
        }


        public event ValueCommittedEvent? ValueCommitted;

        /// <summary>
        /// This hides the base property with new, so writes through a TrackedValue reference skip
        /// the commit timer.
        /// </summary>
        public new object Value
        {
            get => base.Value;
            set
            {
                base.Value = value;

                // No commit needed on initial value.
                if (Equals(_deviceValue, value))
                {
                    return;
                }

                // During continual changes to Value, keep resetting timer.
                // It must be inactive for some time to be considered a commit.
                _commitTimer.Stop();
                _commitTimer.Start();
            }
        }
    }


    /// <summary>
    /// A read-only device reading. Any typed write marks it as available.
    /// </summary>
    public class Data<T> : TrackedValue
    {
        // Typed getter/setter of Value for convenience use.
        public new T Value
        {
            get => (T)base.Value;
            set
            {
                // Empty is cleared before the value is set, so ValueChanged handlers already see
                // it as available.
                Empty = false;
                base.Value = value!;
            }
        }


        public Data(string label, T defaultValue)
            : base(label, defaultValue!)
        {
        }
    }


    /// <summary>
    /// An AppliedValue with either an int range (Minimum/Maximum) or a named option map. Defaults
    /// restore the range and options on Init(value).
    /// </summary>
    public class Setting<T> : AppliedValue
    {
        public int _defaultMinimum;
        public int _defaultMaximum;
        public int Minimum;
        public int Maximum;

        // Event triggered each time Init is called.
        public event InitialisedEvent? Initialised;


        public new T Value
        {
            get => (T)base.Value;
            set
            {
                base.Value = value!;
            }
        }

        public new T DeviceValue
        {
            get => (T)base.DeviceValue;
            set => base.DeviceValue = value!;
        }

        /// <summary>
        /// Setting a default also resets the current bound, so defaults must be assigned before any
        /// Init with a custom range.
        /// </summary>
        public int DefaultMinimum
        {
            get => _defaultMinimum;
            set
            {
                _defaultMinimum = value;
                Minimum = value;
            }
        }

        public int DefaultMaximum
        {
            get => _defaultMaximum;
            set
            {
                _defaultMaximum = value;
                Maximum = value;
            }
        }


        public Dictionary<string, T> _defaultOptions = new();
        public Dictionary<string, T> DefaultOptions
        {
            get => _defaultOptions;
            set
            {
                _defaultOptions = value;
                // Options shares the same dictionary instance as the defaults rather than a copy.
                Options = value;
            }
        }

        public Dictionary<string, T> Options = new();


        public Setting(string label, T defaultValue)
            : base(label, defaultValue!)
        {
        }

        public Setting(string name, string label, T defaultValue)
            : base(name, label, defaultValue!)
        {
        }


        // For ranged settings with a set amount of options.
        public void Init(T value)
        {
            Empty = false;
            Minimum = DefaultMinimum;
            Maximum = DefaultMaximum;
            Options = DefaultOptions;

            // Bounds and options are set before DeviceValue, so ValueChanged handlers see the new
            // range. Initialised is raised last, after the value.
            DeviceValue = value;

            Initialised?.Invoke(this);
        }

        // For ranged settings with a variable left/right shifting range.
        public void Init(T value, int min, int max)
        {
            Empty = false;
            Minimum = min;
            Maximum = max;

            DeviceValue = value;

            Initialised?.Invoke(this);
        }


        // For non-ranged settings.
        public void Init(T value, Dictionary<string, T> options)
        {
            Empty = false;
            Options = options;

            DeviceValue = value;

            Initialised?.Invoke(this);
        }
        

        // Warning: Doesn't set any values. Only used for inputs.
        public int RangeClip(int value)
        {
            // With Minimum greater than Maximum, the result is always Minimum.
            value = Math.Min(value, Maximum);
            value = Math.Max(value, Minimum);
            return value;
        }


        // Only used for inputs. Useful when passing a value and notifying
        // the user the value it was clipped or not. It helps choose which
        // <Warning>/<Error> message tooltip to show to the user.
        public bool CheckRange(int value) => value >= Minimum && value <= Maximum;
    }
}
