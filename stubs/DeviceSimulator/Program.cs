// Stand-in for the echo sounder device, which this machine lacks: a simulator on a pseudo-terminal.
// It links a pseudo-terminal pair with socat (COM7 in the folder it is started in, and COM7.device
// for itself), answers the 8-byte command frames with the lines that the program's Protocol
// parsers read, keeps the device's settings, and sends a depth line in the current output format
// and a $PCEEE echogram sentence for each ping. It prints each command it gets and its answer.
// Its line rate is its baud setting: while the rate the program set on COM7 differs, it answers
// nothing and sends no pings, as a real line at the wrong rate carries nothing.
//
// Options: --port NAME (COM7), --version X.Y.Z (3.1.2), --activation HF|LF|Dual (Dual),
// --rs232 (act as an RS-232 device instead of a USB one).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace DeviceSimulator
{
    class Channel
    {
        public char Id;
        public bool Enabled = true;
        public char Mode = 'a';
        public char Tvg = 'N';
        public int PulseCycles = 5, Threshold = 25, Gain = 50, Blanking, Frequency, Draft, Index;
        public string Modes = "";
        public int FrequencyMin, FrequencyMax, BlankingMin;
        public double DepthOffset;
    }

    static class Program
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly object WriteLock = new();
        static readonly Random Rng = new(7);
        static readonly Stopwatch Clock = Stopwatch.StartNew();

        static string _version = "3.1.2", _activation = "Dual";
        static bool _usb = true, _rs232Echogram;
        static int _maxDepth, _pingRate, _soundVelocity, _format, _baudCode, _echogramMode, _pingNo;
        static Channel _hf = new(), _lf = new();
        static FileStream _line = null!;
        static int _portSide;

        static readonly string[] Formats = { "ODOM", "NMEA DBT", "NMEA DBS", "CEESTAR", "DESO 25", "CEEDUCER", "SONARMITE OLD", "SONARMITE NEW", "SONARMITE DFX" };
        static readonly int[] Bauds = { 4800, 9600, 19200, 38400, 57600, 115200 };
        // glibc's termios speed codes on Linux for those rates
        static readonly Dictionary<uint, int> SpeedCodes = new() { { 12, 4800 }, { 13, 9600 }, { 14, 19200 }, { 15, 38400 }, { 4097, 57600 }, { 4098, 115200 } };

        const int O_RDONLY_NONBLOCK_NOCTTY = 0x900;

        [DllImport("libc", SetLastError = true)]
        static extern int open(string path, int flags);

        [DllImport("libc")]
        static extern int tcgetattr(int fd, byte[] termios);

        [DllImport("libc")]
        static extern uint cfgetospeed(byte[] termios);

        static int Main(string[] args)
        {
            string port = "COM7";
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = args[++i]; break;
                    case "--version": _version = args[++i]; break;
                    case "--activation": _activation = args[++i]; break;
                    case "--rs232": _usb = false; break;
                }
            }

            FactoryDefaults();

            string deviceSide = Path.GetFullPath(port + ".device");
            File.Delete(port);
            File.Delete(deviceSide);
            // The pair dies with this program: setpriv gives socat a signal when its parent ends.
            using Process socat = Process.Start(new ProcessStartInfo("setpriv",
                $"--pdeathsig KILL socat pty,raw,echo=0,link={port},ignoreeof pty,raw,echo=0,link={deviceSide},ignoreeof") { UseShellExecute = false })!;
            for (int i = 0; i < 100 && !(File.Exists(port) && File.Exists(deviceSide)); i++)
                Thread.Sleep(50);

            _line = new FileStream(deviceSide, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            // The program's side is only ever asked for its rate, never read.
            _portSide = open(port, O_RDONLY_NONBLOCK_NOCTTY);
            Console.WriteLine($"Device simulator on {port}: {_activation} {_version}, {(_usb ? "USB" : "RS-232")}.");

            new Thread(PingLoop) { IsBackground = true }.Start();

            byte[] buffer = new byte[256];
            List<byte> pending = new();
            while (!socat.HasExited)
            {
                int n = _line.Read(buffer, 0, buffer.Length);
                if (n <= 0)
                {
                    Thread.Sleep(20);
                    continue;
                }
                pending.AddRange(buffer.Take(n));

                // Bytes before a frame start are dropped; a frame is '*' and seven characters.
                int start;
                while ((start = pending.IndexOf((byte)'*')) >= 0 && pending.Count - start >= 8)
                {
                    string frame = Encoding.ASCII.GetString(pending.GetRange(start, 8).ToArray());
                    pending.RemoveRange(0, start + 8);
                    if (!AtDeviceRate(out int rate))
                    {
                        Console.WriteLine($"{frame} ignored: the line is at {rate} baud, the device at {Bauds[_baudCode]}.");
                        continue;
                    }
                    string[] reply = Answer(frame);
                    Console.WriteLine($"{frame} -> {string.Join(" | ", reply)}");
                    Send(reply);
                }
                if (pending.Count > 0 && !pending.Contains((byte)'*'))
                    pending.Clear();
            }
            return 0;
        }

        static void FactoryDefaults()
        {
            _maxDepth = 70000; _pingRate = 10; _soundVelocity = 1500000; _format = 2; _baudCode = 1; _echogramMode = 0;
            _hf = new Channel { Id = 'H', Blanking = 350, Frequency = 200, Modes = "asm", FrequencyMin = 190, FrequencyMax = 210, BlankingMin = 280, DepthOffset = 0 };
            _lf = new Channel { Id = 'L', Blanking = 1500, Frequency = 33, Modes = "am", FrequencyMin = 30, FrequencyMax = 36, BlankingMin = 500, DepthOffset = 0.16 };
        }

        /// <summary>
        /// Whether the rate the program set on its side of the pair (its termios output speed, 0
        /// when unknown) is the device's.
        /// </summary>
        static bool AtDeviceRate(out int rate)
        {
            byte[] termios = new byte[64];
            rate = 0;
            if (tcgetattr(_portSide, termios) == 0)
                SpeedCodes.TryGetValue(cfgetospeed(termios), out rate);
            return rate == Bauds[_baudCode];
        }

        static void Send(params string[] lines)
        {
            byte[] data = Encoding.ASCII.GetBytes(string.Concat(lines.Select(l => l + "\r\n")));
            lock (WriteLock)
            {
                _line.Write(data, 0, data.Length);
                _line.Flush();
            }
        }

        static string[] Answer(string frame)
        {
            char command = frame[1];
            string common = frame.Substring(2).TrimEnd('.');

            switch (command)
            {
                case 'n':
                    return new[] { $"CeeRensavia {_activation} {_version}" };
                case 'U':
                    return new[] { BoardInfo(common) };
                case 'G':
                    return common == "?" ? SettingsLines(true) : SettingsLines(false);
                case 'H':
                    return new[] { AutoValues(_hf), AutoValues(_lf) };
                case 'F':
                    return new[] { "OK" };
                case 'R':
                    FactoryDefaults();
                    return new[] { "OK" };
                case 'X':
                    _rs232Echogram = common == "1";
                    return new[] { "OK" };
                case 's':
                    return Set(common, 2000, 100000, v => _maxDepth = v);
                case 'i':
                    return Set(common, 1, 20, v => _pingRate = v);
                case 'v':
                    // The program sends the velocity modulo 1,000,000 in six digits.
                    return Set(common, 350000, 750000, v => _soundVelocity = v + 1000000);
                case 'a':
                    // The sixth format makes the device drop to 9600 baud.
                    return Set(common, 1, Formats.Length, v => { _format = v; if (v == 6) _baudCode = 1; });
                case 'I':
                    // The device switches right after this OK, which still goes out at the old rate.
                    return Set(common, 0, Bauds.Length - 1, v => _baudCode = v);
                case 'x':
                    return Set(common, 0, 1, v => _echogramMode = v);
            }

            Channel? channel = frame[7] == 'H' ? _hf : frame[7] == 'L' ? _lf : null;
            if (channel == null)
                return new[] { "ERR" };

            string value = frame.Substring(2, 5).TrimEnd('.');
            switch (command)
            {
                case 'b':
                case 'h':
                    channel.Enabled = command == 'b';
                    return new[] { "OK" };
                case 'c':
                    return SetCode(value, channel.Modes, v => channel.Mode = v);
                case 'l':
                    return SetCode(value, "NTW", v => channel.Tvg = v);
                case 'p':
                    return Set(value, 1, 34, v => channel.PulseCycles = v);
                case 't':
                    return Set(value, 0, 75, v => channel.Threshold = v);
                case 'g':
                    return Set(value, 0, 100, v => channel.Gain = v);
                case 'm':
                    return Set(value, channel.BlankingMin, 10000, v => channel.Blanking = v);
                case 'w':
                    return Set(value, channel.FrequencyMin, channel.FrequencyMax, v => channel.Frequency = v);
                case 'o':
                    return Set(value, 0, 10000, v => channel.Draft = v);
                case 'q':
                    return Set(value, 0, 1000, v => channel.Index = v);
            }
            return new[] { "ERR" };
        }

        static string[] Set(string text, int min, int max, Action<int> apply)
        {
            if (!int.TryParse(text, NumberStyles.None, Inv, out int value) || value < min || value > max)
                return new[] { "ERR" };
            apply(value);
            return new[] { "OK" };
        }

        static string[] SetCode(string text, string allowed, Action<char> apply)
        {
            if (text.Length != 1 || allowed.IndexOf(text[0]) < 0)
                return new[] { "ERR" };
            apply(text[0]);
            return new[] { "OK" };
        }

        static string BoardInfo(string item)
        {
            double seconds = Clock.Elapsed.TotalSeconds;
            switch (item)
            {
                case "U": return "UID: 5A17C3E9";
                // Bits 0-2: power OK, unlimited, surge stopper OK; bit 24: acting as a USB device.
                case "S": return $"Status: {(_usb ? 0x01000007 : 0x00000007):X8}";
                case "Ab": return string.Format(Inv, "BoardTemp: {0:0.00}", 306.15 + Math.Sin(seconds / 20));
                case "As": return string.Format(Inv, "VSupply: {0:0.00}", 12.1 + 0.05 * Math.Sin(seconds / 7));
                case "C": return $"Runtime: {360000 + (int)seconds}";
                case "P": return string.Format(Inv, "Ping Rate: {0:0.0}", _pingRate * 0.98);
            }
            return "ERR";
        }

        static string[] SettingsLines(bool options)
        {
            string formats = string.Join("|", Formats.Select((f, i) => $"{i + 1}:{f}"));
            string bauds = string.Join("|", Bauds.Select((b, i) => $"{i}:{b}"));
            string O(string range) => options ? $"[{range}]" : "";

            string common = $"i{_pingRate}{O("1|20")},s{_maxDepth}{O("2000|100000")},v{_soundVelocity}{O("1350000|1750000")}," +
                $"a{_format}{O(formats)},I{(options ? _baudCode : Bauds[_baudCode])}{O(bauds)},x{_echogramMode}{O("0:Disabled|1:Enabled")}," +
                $"H{(_hf.Enabled ? 1 : 0)}{O("")},L{(_lf.Enabled ? 1 : 0)}{O("")}";
            return new[] { (options ? "?" : "*") + common, ChannelLine(_hf, options), ChannelLine(_lf, options) };
        }

        static string ChannelLine(Channel c, bool options)
        {
            string O(string range) => options ? $"[{range}]" : "";
            string modes = string.Join("|", c.Modes.Select(m => m == 'a' ? "a:Auto" : m == 'm' ? "m:Manual" : "s:Shallow"));
            char h = c.Id;
            return (options ? "?" : "*") +
                $"{h}c{c.Mode}{O(modes)},{h}l{c.Tvg}{O("N:Off|T:Log 10|W:Log 20")},{h}p{c.PulseCycles:00}{O("1|34")}," +
                $"{h}t{c.Threshold:000}{O("0|75")},{h}g{c.Gain:000}{O("0|100")},{h}m{c.Blanking:00000}{O($"{c.BlankingMin}|10000")}," +
                $"{h}w{c.Frequency:0000}{O($"{c.FrequencyMin}|{c.FrequencyMax}")},{h}o{c.Draft:00000}{O("0|10000")},{h}q{c.Index:00000}{O("0|1000")}";
        }

        /// <summary>
        /// In auto modes the device picks its own values, which drift; in manual mode they are the
        /// settings.
        /// </summary>
        static string AutoValues(Channel c)
        {
            int drift = c.Mode == 'm' ? 0 : (int)(5 * Math.Sin(Clock.Elapsed.TotalSeconds / 5));
            int pulse = Math.Max(1, Math.Min(34, c.PulseCycles + drift / 2));
            int gain = Math.Max(0, Math.Min(100, c.Gain + drift));
            int threshold = Math.Max(0, Math.Min(75, c.Threshold + drift));
            return $"*{c.Id}p{pulse:00},{c.Id}g{gain:000},{c.Id}t{threshold:000}";
        }

        static double Depth(Channel c)
        {
            double depth = 20 + 6 * Math.Sin(Clock.Elapsed.TotalSeconds / 30) + c.DepthOffset + 0.02 * Rng.NextDouble();
            return Math.Min(depth, _maxDepth / 1000.0);
        }

        static void PingLoop()
        {
            while (true)
            {
                Thread.Sleep(1000 / Math.Max(1, _pingRate));
                if (!AtDeviceRate(out _))
                    continue;
                try
                {
                    List<string> lines = DepthLines();
                    if (_usb || _rs232Echogram || _echogramMode == 1)
                    {
                        _pingNo = (_pingNo + 1) % 10000;
                        foreach (Channel c in new[] { _hf, _lf }.Where(c => c.Enabled))
                            lines.Add(Echogram(c));
                    }
                    if (lines.Count > 0)
                        Send(lines.ToArray());
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// The depth lines of one ping in the current output format; single-value formats carry
        /// the HF depth when HF is enabled, else the LF depth.
        /// </summary>
        static List<string> DepthLines()
        {
            List<string> lines = new();
            double? hf = _hf.Enabled ? Depth(_hf) : null;
            double? lf = _lf.Enabled ? Depth(_lf) : null;
            double? single = hf ?? lf;
            if (single is not double d)
                return lines;

            string F(string format, double value) => value.ToString(format, Inv);

            switch (_format)
            {
                case 1:
                    if (hf != null && lf != null)
                        lines.Add($" et B {hf * 100:00000} {lf * 100:00000}");
                    else
                        lines.Add($" et {(hf != null ? 'H' : 'L')} {d * 100:00000}");
                    break;
                case 2:
                case 3:
                    lines.Add(Nmea($"SD{(_format == 2 ? "DBT" : "DBS")},{F("0.0", d * 3.28084)},f,{F("0.00", d)},M,{F("0.0", d / 1.8288)},F"));
                    break;
                case 4:
                    lines.Add(string.Join(" ", new[] { hf != null ? "H " + F("0.00", hf.Value) : null, lf != null ? "L " + F("0.00", lf.Value) : null }.Where(s => s != null)));
                    break;
                case 5:
                    if (hf != null) lines.Add($"DA {F("0000.00", hf.Value)} m");
                    if (lf != null) lines.Add($"DB {F("0000.00", lf.Value)} m");
                    break;
                case 6:
                    lines.Add(F("0.00", d));
                    break;
                case 7:
                case 8:
                    lines.Add(string.Join(_format == 7 ? " " : ",", "1", F("0.00", d), "0", "0", "0.0", "12.7", "128", "20"));
                    break;
                case 9:
                    lines.Add($"1 {F("0.00", hf ?? 0)} {F("0.00", lf ?? 0)} 0 0 0.0 12.7 128 20");
                    break;
            }
            return lines;
        }

        static string Nmea(string body)
        {
            int checksum = body.Aggregate(0, (x, ch) => x ^ ch);
            return $"${body}*{checksum:X2}";
        }

        /// <summary>
        /// A $PCEEE sentence: 240 one-byte samples over the scale (0 to max depth), 7-bit values
        /// that are never CR or LF, with a surface ring and a bottom echo at the simulated depth.
        /// </summary>
        static string Echogram(Channel c)
        {
            const int samples = 240;
            int depth_mm = (int)(Depth(c) * 1000);
            StringBuilder echo = new(samples);
            for (int i = 0; i < samples; i++)
            {
                double distance_mm = (double)i * _maxDepth / samples;
                double value = 6 + 8 * Rng.NextDouble() + 100 * Math.Exp(-i / 3.0);
                double below = distance_mm - depth_mm;
                if (below >= 0)
                    value += 110 * Math.Exp(-below / 1500.0);
                int v = Math.Max(0, Math.Min(127, (int)value));
                if (v == 10 || v == 13)
                    v++;
                echo.Append((char)v);
            }
            string body = $"PCEEE,{c.Id},{_pingNo},0,{_maxDepth},{depth_mm},{_soundVelocity},{samples},1,{echo}";
            return Nmea(body);
        }
    }
}
