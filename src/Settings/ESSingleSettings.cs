/*
 * Builds one channel's settings, taking HF or LF names, defaults and ranges from the ESID given to
 * the constructor. Both channels have the same fields and mostly the same ranges; they differ in
 * mode dictionary, frequency and blanking. The Dyno fields are plain Data readings kept beside the
 * settings.
 */
using GALLAREN.Communication;
using static GALLAREN.Communication.Protocol;

namespace GALLAREN.Settings
{
    public class ESSingleSettings
    {
        public readonly ESID ID;

        public Setting<bool> Enabled;

        public Setting<char> ModeCode;

        public Setting<char> TVGCode;
        public Setting<int> PulseCycles;
        public Setting<int> Gain;
        public Setting<int> Threshold;
        public Setting<int> Frequency_kHz;
        public Setting<int> Draft_mm;
        public Setting<int> Index_mm;
        public Setting<int> Blanking_mm;

        public Data<int> DynoPulseCycles;
        public Data<int> DynoGain;
        public Data<int> DynoThreshold;

        public ESSingleSettings(ESID id)
        {
            ID = id;

            // Any ID other than HIGH builds the LF set.
            if (id == ESID.HIGH)
            {
                // The first string is the unique name and the second the display label, so HF and
                // LF controls share labels while their names stay distinct.
                Enabled = new("HF Enabled", "Enabled", true);

                ModeCode = new("HF Mode", "Mode", 'a');
                ModeCode.DefaultOptions = Protocol.DEF_HFMode_Dict;

                // Both channels use the same TVG option dictionary; only the mode dictionaries
                // differ.
                TVGCode = new("HF Time Variable Gain", "Time Variable Gain", 'N');
                TVGCode.DefaultOptions = Protocol.DEF_TVG_Dict;

                PulseCycles = new("HF Pulse Cycles", "Pulse Cycles", 1);
                PulseCycles.DefaultMinimum = 1;
                PulseCycles.DefaultMaximum = 34;

                Gain = new("HF Gain", "Gain", 0);
                Gain.DefaultMinimum = 0;
                Gain.DefaultMaximum = 100;

                Threshold = new("HF Detection Threshold", "Detection Threshold", 25);
                Threshold.DefaultMinimum = 0;
                Threshold.DefaultMaximum = 75;

                Draft_mm = new("HF Draft", "Draft", 0);
                Draft_mm.DefaultMinimum = 0;
                Draft_mm.DefaultMaximum = 10000;

                Index_mm = new("HF Index", "Index", 0);
                Index_mm.DefaultMinimum = 0;
                Index_mm.DefaultMaximum = 1000;

                // The frequency range is narrow around its default: 200 kHz within 190 to 210
                // here, against 33 kHz within 30 to 36 for LF.
                Frequency_kHz = new("HF Frequency", "Frequency", 200);  // 200kHz
                Frequency_kHz.DefaultMinimum = 190;
                Frequency_kHz.DefaultMaximum = 210;

                // The HF blanking default of 350 mm sits just above its 280 mm minimum; LF uses
                // 1500 mm with a 500 mm minimum, and both share the 10000 mm maximum.
                Blanking_mm = new("HF Blanking", "Blanking", 350);  // 350mm
                Blanking_mm.DefaultMinimum = 280;
                Blanking_mm.DefaultMaximum = 10000;
            }
            else
            {
                Enabled = new("LF Enabled", "Enabled", true);

                ModeCode = new("LF Mode", "Mode", 'a');
                ModeCode.DefaultOptions = Protocol.DEF_LFMode_Dict;

                TVGCode = new("LF Time Variable Gain", "Time Variable Gain", 'N');
                TVGCode.DefaultOptions = Protocol.DEF_TVG_Dict;

                PulseCycles = new("LF Pulse Cycles", "Pulse Cycles", 1);
                PulseCycles.DefaultMinimum = 1;
                PulseCycles.DefaultMaximum = 34;

                Gain = new("LF Gain", "Gain", 0);
                Gain.DefaultMinimum = 0;
                Gain.DefaultMaximum = 100;

                Threshold = new("LF Detection Threshold", "Detection Threshold", 25);
                Threshold.DefaultMinimum = 0;
                Threshold.DefaultMaximum = 75;

                Draft_mm = new("LF Draft", "Draft", 0);
                Draft_mm.DefaultMinimum = 0;
                Draft_mm.DefaultMaximum = 10000;

                Index_mm = new("LF Index", "Index", 0);
                Index_mm.DefaultMinimum = 0;
                Index_mm.DefaultMaximum = 1000;

                Frequency_kHz = new("LF Frequency", "Frequency", 33);  // 33kHz
                Frequency_kHz.DefaultMinimum = 30;
                Frequency_kHz.DefaultMaximum = 36;

                Blanking_mm = new("LF Blanking", "Blanking", 1500);  // 1500mm
                Blanking_mm.DefaultMinimum = 500;
                Blanking_mm.DefaultMaximum = 10000;
            }

            // Created after the branch so they take the Minimum just set through DefaultMinimum: 1
            // pulse cycle, gain 0 and threshold 0 for either channel. Later changes to Minimum do
            // not reach these values.
            DynoPulseCycles = new("Pulse Cycles", PulseCycles.Minimum);
            DynoGain = new("Gain", Gain.Minimum);
            DynoThreshold = new("Detection Threshold", Threshold.Minimum);
        }

        /// <summary>
        /// Marks each Setting empty for the next device read; Minimum, Maximum and Options keep
        /// whatever the last Init set.
        /// </summary>
        public void Reset()
        {
            Enabled.SetEmpty();
            ModeCode.SetEmpty();
            TVGCode.SetEmpty();
            PulseCycles.SetEmpty();
            Gain.SetEmpty();
            Threshold.SetEmpty();
            Frequency_kHz.SetEmpty();
            Draft_mm.SetEmpty();
            Index_mm.SetEmpty();
            Blanking_mm.SetEmpty();
        }
    }
}
