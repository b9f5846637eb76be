/*
 * Drives the whole program against a device simulator over a serial link. App, its communication
 * manager and its background tasks connect, load identification and settings, stream readings and
 * echograms, push edits and disconnect. Each step is judged by the log messages the program raises
 * and the command lines the simulator prints. The constructor subscribes to the message log;
 * Dispose disconnects and sets auto-save back on and listen-only back off. A last test starts the
 * firmware loader program and reads its log.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GALLAREN.Utils;
using static GALLAREN.Communication.Protocol;

namespace GALLAREN.Tests
{
    /// <summary>
    /// App with its CommunicationManager, Serial and tasks, against the device simulator on a
    /// pseudo-terminal (the test run needs the ptyline preload).
    /// </summary>
    public class EndToEndTests : IDisposable
    {
        /// <summary>
        /// Filled from the message log's event, which may fire on other threads, so every access
        /// takes the list's lock.
        /// </summary>
        private readonly List<string> _messages = new();
        private readonly App _app = new();

        public EndToEndTests()
        {
            ProgramSettings.ListenOnlyEnabled = false;
            ProgramSettings.AutoSaveEnabled = true;
            MessageLog.NewMessage += OnMessage;
        }

        private void OnMessage(MessageLog.Level level, string message)
        {
            lock (_messages) _messages.Add(message);
        }

        private bool Logged(string message)
        {
            lock (_messages) return _messages.Contains(message);
        }

        public void Dispose()
        {
            _app.Comm.Disconnect();
            // Waits for the link to close before unsubscribing, so messages raised during shutdown
            // still land in this test's list.
            Wait.For(() => !_app.Comm.IsConnected, 5000);
            MessageLog.NewMessage -= OnMessage;
            ProgramSettings.ListenOnlyEnabled = false;
            ProgramSettings.AutoSaveEnabled = true;
        }

        [Fact]
        public void ConnectLoadReadEditAndDisconnect()
        {
            using Simulator device = new("COM91");
            var settings = _app.Settings;

            // the device's line is at 9600: nothing answers at another rate
            _app.Comm.Connect("COM91", 4800);
            Assert.True(Wait.For(() => Logged("Connection failed.") && Logged("Disconnected.")));
            Assert.False(_app.Comm.IsConnected);

            _app.Comm.Connect("COM91", 9600);

            // identification and settings with their ranges and options
            Assert.True(Wait.For(() => settings.Initialised), "Settings were not initialised.");
            Assert.Equal("3.1.2", settings.Info.Version.Value);
            Assert.Equal(ActivationCode.DUAL, settings.Info.Activation.Value);
            Assert.Equal("CL5A17C3E9", settings.Info.UID.Value);
            // The minimum and maximum come from the device's options reply.
            Assert.Equal((2000, 100000), (settings.Common.MaxDepth_mm.Minimum, settings.Common.MaxDepth_mm.Maximum));
            Assert.Equal(9, settings.Common.OutputFormatCode.Options.Count);
            Assert.Equal(1, settings.Common.RS232EchogramMode.Options["Enabled"]);
            Assert.Equal(new[] { "Auto", "Manual" }, settings.LF.ModeCode.Options.Keys);
            Assert.Equal((30, 36), (settings.LF.Frequency_kHz.Minimum, settings.LF.Frequency_kHz.Maximum));
            // Code 1 stands for 9600 in the device's baud table.
            Assert.Equal(1, settings.Common.BaudRateCode.DeviceValue);

            // live readings, auto values, depths of a single-value format, echograms
            Assert.True(Wait.For(() => !settings.Data.Temperature_K.Empty && !settings.Data.SupplyVoltage_V.Empty &&
                !settings.Data.TotalRuntime_s.Empty && !settings.Data.ActualPingRate_Hz.Empty && !settings.Data.PowerStatus.Empty &&
                !settings.HF.DynoGain.Empty && !settings.Data.HFDepth_mm.Empty), "Live readings did not arrive.");
            Assert.True(settings.IsUSBDevice());
            Assert.InRange(settings.Data.Temperature_K.Value, 300, 310);
            Assert.InRange(settings.Data.HFDepth_mm.Value, 13000, 27000);
            // The format in use reports one depth only, so the LF depth stays empty.
            Assert.True(settings.Data.LFDepth_mm.Empty);
            Assert.True(Wait.For(() => _app.HFEchoDataBuf.AvailableEchos() > 0 && _app.LFEchoDataBuf.AvailableEchos() > 0));

            // committed edits reach the device and come back as the device's values
            settings.Common.MaxDepth_mm.Value = 50000;
            settings.HF.Gain.Value = 60;
            Assert.True(Wait.For(() => settings.Common.MaxDepth_mm.DeviceValue == 50000 && settings.HF.Gain.DeviceValue == 60));
            Assert.Contains("*s050000 -> OK", device.Log);
            Assert.Contains("*g060..H -> OK", device.Log);
            Assert.Contains("*F...... -> OK", device.Log);
            Assert.True(Logged("Updated Max Depth."));

            // a value the device refuses is rolled back
            settings.LF.Frequency_kHz.Value = 40;
            Assert.True(Wait.For(() => device.Log.Contains("*w0040.L -> ERR") && settings.LF.Frequency_kHz.Value == 33));
            Assert.True(Logged("Failed to update LF Frequency."));

            // a value the device holds differently is re-synced with a warning
            settings.Common.PingRate_Hz.DeviceValue = 5;
            Assert.True(Wait.For(() => Logged("Settings re-synced with device.") && settings.Common.PingRate_Hz.Value == 10));

            // a dual-channel format fills both depths
            settings.Common.OutputFormatCode.Value = (int)OutputFormatCode.ODOM;
            Assert.True(Wait.For(() => settings.Common.OutputFormatCode.DeviceValue == 1 && !settings.Data.LFDepth_mm.Empty));
            Assert.True(Wait.For(() => !settings.Data.HFDepth_mm.Empty));
            // The LF depth is expected to be 100 to 230 mm deeper than the HF depth.
            Assert.InRange(settings.Data.LFDepth_mm.Value - settings.Data.HFDepth_mm.Value, 100, 230);

            _app.Comm.Disconnect();
            Assert.True(Wait.For(() => !_app.Comm.IsConnected && !settings.Initialised));
            // Disconnect sends the frame that turns the device's serial echogram output off
            // ("*X0") before the link closes.
            Assert.True(Wait.For(() => device.Log.Contains("*X0..... -> OK"), 5000), "No shutdown command reached the device.");
        }

        [Fact]
        public void AutoConnectSaveAndFactoryResetWithReconnect()
        {
            using Simulator device = new("COM92");
            var common = _app.Settings.Common;
            // With auto-save off the ping-rate edit adds no "*F" line; the only one comes from the
            // explicit save.
            ProgramSettings.AutoSaveEnabled = false;

            _app.Comm.AutoConnect("COM92");
            Assert.True(Wait.For(() => _app.Settings.Initialised));
            // Auto-connect tries 4800 before 9600 and stops at the first rate that answers.
            lock (_messages) Assert.Equal(new[] { "Attempting baud 4800 ...", "Attempting baud 9600 ..." }, _messages.Where(m => m.StartsWith("Attempting")));
            Assert.Equal(9600, _app.Comm.ActualBaudRate);

            common.RequestSaveSettings();
            Assert.True(Wait.For(() => Logged("Settings saved.")));

            common.PingRate_Hz.Value = 5;
            Assert.True(Wait.For(() => common.PingRate_Hz.DeviceValue == 5));
            Assert.Single(device.Log.Split('\n').Where(l => l.StartsWith("*F")));

            common.RequestFactoryReset();
            Assert.True(Wait.For(() => Logged("Factory reset.")));
            Assert.True(Wait.For(() => Logged("Reconnecting ...")));
            // After a factory reset the program reconnects by itself and reloads, and the ping
            // rate is back to 10.
            Assert.True(Wait.For(() => _app.Settings.Initialised && _app.Comm.ActualBaudRate == 9600 && common.PingRate_Hz.DeviceValue == 10));
        }

        [Fact]
        public void ListenOnlySendsNothingAndShowsUnsolicitedData()
        {
            using Simulator device = new("COM93");
            // In listen-only mode nothing is sent, so settings are never loaded, yet the data the
            // device sends unasked still shows.
            ProgramSettings.ListenOnlyEnabled = true;

            _app.Comm.Connect("COM93", 9600);
            Assert.True(Wait.For(() => !_app.Settings.Data.HFDepth_mm.Empty && _app.HFEchoDataBuf.AvailableEchos() > 0));
            Assert.False(_app.Settings.Initialised);

            _app.Comm.Disconnect();
            Assert.True(Wait.For(() => !_app.Comm.IsConnected));
            // Gives any command sent late time to reach the simulator's log before checking that
            // none was answered.
            Thread.Sleep(300);
            Assert.DoesNotContain("->", device.Log);
        }

        [Fact]
        public void TheFirmwareLoaderStandsWhereTheInfoPageStartsIt()
        {
            // InfoPage appends the name to the program's folder.
            string path = Path.Combine(AppContext.BaseDirectory, "CEE-LINE Bootloader.exe");
            string log = Path.Combine(AppContext.BaseDirectory, "firmware-loader.log");
            File.Delete(log);

            using Process loader = Process.Start(path, "COM7")!;

            Assert.True(loader.WaitForExit(20000));
            Assert.Contains("port COM7", File.ReadAllText(log));
        }
    }
}
