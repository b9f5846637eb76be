/*
 * Holds what the test classes share. There is a poll-until helper that keeps the WinForms message
 * loop running while it waits, and a walk over every nested control. A wrapper runs the device
 * simulator as a separate process and collects its printed lines. Parallel runs are switched off
 * for the assembly, since the tests change static program settings and the message log and open
 * serial links.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALLAREN.Tests
{
    static class Wait
    {
        /// <summary>
        /// Polls until the condition holds or the time runs out; returns the last result.
        /// </summary>
        public static bool For(Func<bool> condition, int timeout_ms = 20000)
        {
            // The condition is checked before the clock, so a condition that already holds returns
            // true even with a zero timeout.
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > timeout_ms)
                    return false;
                // Pumping messages lets events posted to the UI thread run while the caller waits
                // on that thread.
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return true;
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            // Walks depth-first, yielding each control before its children.
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in AllControls(child))
                    yield return grandChild;
            }
        }
    }

    /// <summary>
    /// The device simulator from stubs/, started on its own link name in the current folder.
    /// </summary>
    sealed class Simulator : IDisposable
    {
        private readonly Process _process;
        private readonly StringBuilder _log = new();

        public Simulator(string port, string options = "")
        {
            string exe = Path.Combine(AppContext.BaseDirectory, "DeviceSimulator.exe");
            _process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" --port {port} {options}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Environment.CurrentDirectory,
            })!;
            // Output lines arrive on another thread, so the builder is locked both here and in
            // Log.
            _process.OutputDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            // The constructor fails the test unless the simulator prints its start line within 10
            // s.
            Assert.True(Wait.For(() => Log.Contains("Device simulator on"), 10000), "The simulator did not start.");
        }

        public string Log
        {
            get { lock (_log) return _log.ToString(); }
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit(5000);
        }
    }
}
