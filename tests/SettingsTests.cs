/*
 * Checks the settings layer without a device. It covers unit conversion and rounding for the
 * displays, baud-rate codes, numeric version comparison behind the firmware gates, and activation
 * and port taken from device info. It also covers the Setting type's range, options, emptiness and
 * delayed commit of user edits. Each test builds its own SettingsManager or Setting.
 */
using System.Collections.Generic;
using System.Threading;
using GALLAREN.Settings;
using GALLAREN.Utils;
using static GALLAREN.Communication.Protocol;

namespace GALLAREN.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ConversionsRoundAsTheDisplaysNeed()
        {
            // 10 m is 32.808 ft, which a step of 0.01 and 2 decimals turn into 32.81.
            Assert.Equal(32.81, DataHelper.Metres_To_Feet(10, 0.01, 2));
            Assert.Equal(0, DataHelper.Feet_To_Metres(0));
            // 298.15 K is 25 °C and 77 °F.
            Assert.Equal(25.0, DataHelper.Kelvin_To_Celcius(298.15, 0, 1));
            Assert.Equal(77.0, DataHelper.Kelvin_To_Fahrenheit(298.15, 0, 1));
            // Rounds to the nearest multiple of the step, so 12.34 becomes 12.5 with a step of
            // 0.5. A half with no step rounds up, 2.5 to 3.
            Assert.Equal(12.5, DataHelper.Rounding(12.34, 0.5));
            Assert.Equal(3, DataHelper.Rounding(2.5, 0, 0));
            Assert.Equal(65, DataHelper.GainShift(50));
            Assert.Equal(50, DataHelper.GainReverseShift(65));
            Assert.Equal(0, DataHelper.GainReverseShift(20));
        }

        [Fact]
        public void BaudRatesAndCodesRoundTripAndUnknownsAreFlagged()
        {
            foreach (int baud in new[] { 4800, 9600, 19200, 38400, 57600, 115200 })
                Assert.Equal(baud, DataHelper.Code_To_BaudRate(DataHelper.BaudRate_To_Code(baud)));
            // An unknown rate gives -1, and an unknown code gives 0.
            Assert.Equal(-1, DataHelper.BaudRate_To_Code(1200));
            Assert.Equal(0, DataHelper.Code_To_BaudRate(9));
        }

        [Fact]
        public void FirmwareVersionGatesCompareNumerically()
        {
            // Parts compare as numbers, so 10 beats 9 although "3.10.0" sorts before "3.9.9" as
            // text. An empty version gives null.
            Assert.Equal(1, DataHelper.CompareVersion("3.10.0", "3.9.9"));
            Assert.Null(DataHelper.CompareVersion("", "3.0.5"));

            SettingsManager settings = new();
            // With no version read yet, this minimum check fails.
            Assert.False(settings.MinVersionRequirement("3.0.5"));
            settings.Info.Version.Value = "3.1.2";
            Assert.True(settings.MinVersionRequirement("3.1.2"));
            Assert.False(settings.MinVersionRequirement("3.1.10"));
            Assert.True(settings.VersionRangeRequirement("3.0.5", "3.1.2"));
            Assert.False(settings.MaxVersionRequirement("3.1.1"));
        }

        [Fact]
        public void ActivationAndPortComeFromTheDeviceInfo()
        {
            SettingsManager settings = new();
            // Nothing is activated until activation is read, and LF_ONLY activates only the low
            // channel.
            Assert.False(settings.ESIsActivated(ESID.HIGH));
            settings.Info.Activation.Value = ActivationCode.LF_ONLY;
            Assert.False(settings.ESIsActivated(ESID.HIGH));
            Assert.True(settings.ESIsActivated(ESID.LOW));
            settings.Info.Activation.Value = ActivationCode.DUAL;
            Assert.True(settings.ESIsActivated(ESID.HIGH));

            Assert.False(settings.IsUSBDevice());
            // Bit 25 of the power status marks a USB port.
            settings.Data.PowerStatus.Value = 1u << 25;
            Assert.True(settings.IsUSBDevice());
        }

        [Fact]
        public void AnEditIsCommittedOnceAfterASecondOfQuietButADeviceValueIsNot()
        {
            Setting<int> setting = new("Gain", 0);
            setting.Init(10, 0, 20);
            List<object> committed = new();
            setting.ValueCommitted += (s, v) => { lock (committed) committed.Add(v); };

            // Assigning DeviceValue doesn't commit. The two quick edits commit once, with the last
            // value, after a second with no further edit.
            setting.DeviceValue = 12;
            setting.Value = 13;
            setting.Value = 14;
            Thread.Sleep(1500);
            lock (committed) Assert.Equal(new object[] { 14 }, committed);

            // Setting the value back to what the device holds commits nothing.
            setting.DeviceValue = 14;
            setting.Value = 14;
            Thread.Sleep(1300);
            lock (committed) Assert.Single(committed);
        }

        [Fact]
        public void InitSetsRangeOrOptionsAndResetEmpties()
        {
            Setting<int> depth = new("Max Depth", 70000) { DefaultMinimum = 2000, DefaultMaximum = 100000 };
            // Init with bounds replaces the range, so 70000 clips to 60000. Init with a value
            // alone brings back the default range, so 1000 clips to 2000.
            depth.Init(50000, 1000, 60000);
            Assert.False(depth.Empty);
            Assert.Equal(50000, depth.Value);
            Assert.Equal(60000, depth.RangeClip(70000));
            Assert.True(depth.CheckRange(1000));
            depth.Init(40000);
            Assert.Equal(2000, depth.RangeClip(1000));

            Setting<int> format = new("Output Format", 2) { DefaultOptions = DEF_OutputFormat_Dict };
            Dictionary<string, int> options = new() { { "ODOM", 1 } };
            // Init with options keeps that dictionary instance; without options the defaults
            // return.
            format.Init(1, options);
            Assert.Same(options, format.Options);
            format.Init(3);
            Assert.Same(DEF_OutputFormat_Dict, format.Options);

            SettingsManager settings = new();
            settings.Common.MaxDepth_mm.Init(50000);
            settings.SetInitialised();
            // Reset leaves the depth empty and clears Initialised.
            settings.Reset();
            Assert.True(settings.Common.MaxDepth_mm.Empty);
            Assert.False(settings.Initialised);
        }
    }
}
