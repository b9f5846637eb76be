/*
 * Builds the program's windows the way the program does and drives them through their controls.
 * The main window is checked for its tabs, message log, live readings, unit switches, entry
 * clipping, page sizing and echogram pop-out. The echogram control is drawn at a tiny height, and
 * the advanced window's echogram-mode selector is exercised. Controls are found by walking the
 * control tree. Unit and pop-out switches are static program settings, so each test sets the ones
 * it relies on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GALLAREN.Communication;
using GALLAREN.Forms;
using GALLAREN.Forms.Controls;
using GALLAREN.Utils;
using static GALLAREN.Communication.Protocol;

namespace GALLAREN.Tests
{
    /// <summary>
    /// The windows built as the program builds them; these need a display (xvfb-run).
    /// </summary>
    public class WindowTests
    {
        /// <summary>
        /// True when any label anywhere under the parent shows exactly this text.
        /// </summary>
        static bool HasLabel(Control parent, string text) => Wait.AllControls(parent).OfType<Label>().Any(l => l.Text == text);

        [Fact]
        public void MainWindowJoinsThePagesTheLogTheReadingsAndThePopout()
        {
            // The label texts checked below assume metres, Celsius and a docked echogram.
            ProgramSettings.DistanceUnit = ProgramSettings.DistanceUnits.METERS;
            ProgramSettings.TemperatureUnit = ProgramSettings.TemperatureUnits.CELSIUS;
            ProgramSettings.EchogramIsPopout = false;
            App app = new();
            using MainWindow window = new(app);
            window.Show();

            Assert.Same(window, window.ConfigurationPage.FindForm());
            Assert.Same(window, window.EchogramPage.FindForm());
            Assert.Same(window, window.InfoPage.FindForm());
            Assert.Equal(new[] { "Configuration", "Echogram", "Info" }, Wait.AllControls(window).OfType<TabControl>().Single().TabPages.Cast<TabPage>().Select(t => t.Text));

            MessageLog.Write(MessageLog.Level.SUCCESS, "Hello log.");
            Assert.Contains(Wait.AllControls(window).OfType<MessageControl>(), m => m.Message.Text == "Hello log.");

            var data = app.Settings.Data;
            // Counts the placeholder labels before any reading arrives, for comparison after one
            // reading is emptied again.
            int emptyReadings = Wait.AllControls(window).OfType<Label>().Count(l => l.Text == "- - -");
            data.HFDepth_mm.Value = 25000;
            data.Temperature_K.Value = 298.15;
            // Bit 0 marks power OK and bit 24 a USB port, hence "OK (USB)". 3725 s is 1 h, 2 min
            // and 5 s.
            data.PowerStatus.Value = 0x01000001;
            data.TotalRuntime_s.Value = 3725;
            Assert.True(HasLabel(window, "25.00 m"));
            Assert.True(HasLabel(window, "25.0 °C"));
            Assert.True(HasLabel(window, "OK (USB)"));
            Assert.True(HasLabel(window, "1h 02m 05s"));

            ProgramSettings.DistanceUnit = ProgramSettings.DistanceUnits.FEET;
            ProgramSettings.TemperatureUnit = ProgramSettings.TemperatureUnits.FAHRENHEIT;
            // 25 m is 82.02 ft and 25 °C is 77.0 °F, and the labels change as soon as the unit
            // switches.
            Assert.True(HasLabel(window, "82.02 ft"));
            Assert.True(HasLabel(window, "77.0 °F"));
            ProgramSettings.DistanceUnit = ProgramSettings.DistanceUnits.METERS;
            ProgramSettings.TemperatureUnit = ProgramSettings.TemperatureUnits.CELSIUS;

            data.HFDepth_mm.SetEmpty();
            Assert.False(HasLabel(window, "25.00 m"));
            // Four readings were set and one emptied again, so there are three fewer placeholders
            // than at the start.
            Assert.Equal(emptyReadings - 3, Wait.AllControls(window).OfType<Label>().Count(l => l.Text == "- - -"));

            // entries beyond the int range clip to the setting's maximum
            app.Settings.Common.PingRate_Hz.Init(10, 1, 20);
            app.Settings.HF.Gain.Init(50, 0, 100);
            app.Settings.LF.Gain.Init(50, 0, 100);
            // The number is beyond the int range, so each setting receives its own maximum: 20 for
            // the ping rate and 100 for each gain.
            Wait.AllControls(window).OfType<NumberBox>().Single(n => n.Name == "PingRateCtl").Value = 99999999999;
            foreach (ESSingleSettingsControl channel in Wait.AllControls(window).OfType<ESSingleSettingsControl>())
                channel.GainCtl.Value = 99999999999;
            Assert.Equal((20, 100, 100), (app.Settings.Common.PingRate_Hz.Value, app.Settings.HF.Gain.Value, app.Settings.LF.Gain.Value));

            // the pages follow the window whichever tab shows
            TabControl tabs = Wait.AllControls(window).OfType<TabControl>().Single();
            tabs.SelectedIndex = 1;
            window.Size = new Size(1100, 760);
            Application.DoEvents();
            // Once its tab shows after the resize, the echogram page takes the tab's client size.
            Assert.Equal(tabs.SelectedTab.ClientSize, window.EchogramPage.Size);

            tabs.SelectedIndex = 2;
            // Turning pop-out on moves the page into its own form titled "Echogram" and removes
            // its tab.
            ProgramSettings.EchogramIsPopout = true;
            Form? popout = window.EchogramPage.FindForm();
            Assert.NotSame(window, popout);
            Assert.Equal("Echogram", popout!.Text);
            Assert.DoesNotContain(Wait.AllControls(window).OfType<TabPage>(), t => t.Text == "Echogram");

            // docked back, the tab that showed still shows, and the echogram fills its tab once shown
            popout.Size = new Size(640, 500);
            // Docking back disposes the pop-out and keeps the Info tab selected, so the echogram
            // page stays hidden until its tab is chosen.
            ProgramSettings.EchogramIsPopout = false;
            Assert.Same(window, window.EchogramPage.FindForm());
            Assert.True(popout.IsDisposed);
            Assert.Equal("Info", tabs.SelectedTab.Text);
            Assert.True(window.InfoPage.Visible && !window.EchogramPage.Visible);
            tabs.SelectedIndex = 1;
            Application.DoEvents();
            Assert.Equal(tabs.SelectedTab.ClientSize, window.EchogramPage.Size);
        }

        [Fact]
        public void EchogramGridEndsAtATinyHeight()
        {
            using EchogramControl echogram = new(new App()) { Size = new Size(50, 3) };
            // Fifty identical lines of four samples, drawn into a control three pixels high.
            EchogramHeader[] headers = Enumerable.Repeat(new EchogramHeader { WidthOfScale_mm = 70000, NumSamples = 4 }, 50).ToArray();
            // Runs on a task with a 5 s limit, so a draw that never ends fails the test instead of
            // hanging it.
            Assert.True(Task.Run(() => echogram.DrawToBuffer(headers[0], headers, 0, new byte[50 * 4], 0, 4)).Wait(5000));
        }

        [Fact]
        public void AdvancedWindowSelectsAndSendsTheDevicesEchogramMode()
        {
            App app = new();
            var mode = app.Settings.Common.RS232EchogramMode;
            using AdvancedWindow window = new(app);
            ComboBox combo = Wait.AllControls(window).OfType<ComboBox>().Single();
            // The selector stays disabled until the settings are initialised.
            Assert.False(combo.Enabled);

            // as App loads it from firmware 3.1.2 on
            mode.Init(0, new Dictionary<string, int> { { "Disabled", 0 }, { "Enabled", 1 } });
            app.Settings.SetInitialised();
            Assert.True(combo.Enabled);
            Assert.Equal("Disabled", combo.SelectedItem);

            List<object> committed = new();
            mode.ValueCommitted += (s, v) => committed.Add(v);
            combo.SelectedItem = "Enabled";
            // Setting SelectedItem from code doesn't raise SelectionChangeCommitted, so the
            // protected handler is invoked through reflection, as a user's choice would raise it.
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(combo, new object[] { EventArgs.Empty });
            Assert.Equal(1, mode.Value);
            // The value changes at once, while the commit comes after the setting's quiet delay.
            Assert.True(Wait.For(() => committed.Count == 1, 3000));

            // Re-initialising with new options refills the list and selects the name for the
            // current value, 2.
            mode.Init(2, new Dictionary<string, int> { { "Off", 0 }, { "On", 1 }, { "Auto", 2 } });
            Assert.Equal(new object[] { "Off", "On", "Auto" }, combo.Items.Cast<object>());
            Assert.Equal("Auto", combo.SelectedItem);

            // Reset disables the selector again.
            app.Settings.Reset();
            Assert.False(combo.Enabled);
        }
    }
}
