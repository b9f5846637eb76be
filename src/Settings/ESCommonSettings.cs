/*
 * Holds the device-wide settings, each a Setting with a default value and either a numeric range
 * or an option dictionary from Protocol. Controls call RequestSaveSettings or RequestFactoryReset,
 * which only raise events; whoever subscribes does the actual work.
 */
using GALLAREN.Communication;

namespace GALLAREN.Settings
{
    public class ESCommonSettings
    {
        public Setting<int> MaxDepth_mm;
        public Setting<int> PingRate_Hz;
        public Setting<int> SoundVelocity_mm_s;
        public Setting<int> OutputFormatCode;
        public Setting<int> BaudRateCode;
        public Setting<int> RS232EchogramMode;

        // Event triggered by controls to request save-settings.
        public event System.Action? SaveSettingsRequested;

        // Event triggered by controls to request factory reset.
        public event System.Action? FactoryResetRequested;

        public ESCommonSettings()
        {
            // Setting DefaultMinimum or DefaultMaximum also sets the live Minimum or Maximum, so
            // the range applies before the device reports anything: Max Depth allows 2000 to
            // 100000 mm around a default of 70000.
            MaxDepth_mm = new("Max Depth", 70000);
            MaxDepth_mm.DefaultMinimum = 2000;
            MaxDepth_mm.DefaultMaximum = 100000;
            PingRate_Hz = new("Ping Rate", 1);
            PingRate_Hz.DefaultMinimum = 1;
            PingRate_Hz.DefaultMaximum = 10;
            SoundVelocity_mm_s = new("Sound Velocity", 1500000);
            SoundVelocity_mm_s.DefaultMinimum = 1350000;
            SoundVelocity_mm_s.DefaultMaximum = 1750000;
            OutputFormatCode = new("Output Format", 2);
            // DefaultOptions also sets Options, and Init(value) later restores Options from it.
            OutputFormatCode.DefaultOptions = Protocol.DEF_OutputFormat_Dict;
            BaudRateCode = new("Baud Rate", 1);
            BaudRateCode.DefaultOptions = Protocol.DEF_BaudRate_Dict;
            RS232EchogramMode = new("RS-232 Echogram", 0);
            RS232EchogramMode.DefaultOptions = Protocol.DEF_RS232EchogramMode_Dict;
        }

        /// <summary>
        /// With no subscriber, the null-conditional invoke makes a request do nothing.
        /// </summary>
        public void RequestSaveSettings() => SaveSettingsRequested?.Invoke();
        public void RequestFactoryReset() => FactoryResetRequested?.Invoke();

        /// <summary>
        /// Only flags each setting empty; values, ranges and options stay as they were until the
        /// next Init.
        /// </summary>
        public void Reset()
        {
            MaxDepth_mm.SetEmpty();
            PingRate_Hz.SetEmpty();
            SoundVelocity_mm_s.SetEmpty();
            OutputFormatCode.SetEmpty();
            BaudRateCode.SetEmpty();
            RS232EchogramMode.SetEmpty();
        }
    }
}
