using System;
using System.Globalization;
using System.Linq;
using System.Text;
using static GALLAREN.Communication.Protocol;

namespace GALLAREN.Communication
{
    /// <summary>
    /// Reads the depth lines that the device sends in its numeric output formats. TryParse checks
    /// a line against the format and keeps its values in the format's own unit; ToDepthData turns
    /// them into whole millimetres.
    /// </summary>
    public static class DataFormatter
    {
        /// <summary>
        /// XXDepth_mm is a single-channel value; HFDepth_mm and LFDepth_mm belong to one channel
        /// each. Null means the line has no value for it.
        /// </summary>
        public struct Depths
        {
            public int? XXDepth_mm;
            public int? HFDepth_mm;
            public int? LFDepth_mm;
        }

        /// <summary>
        /// The values of one accepted line, in the line's unit; MillimetresPerUnit converts them.
        /// </summary>
        private class Message
        {
            public double? XX;
            public double? HF;
            public double? LF;
            public double MillimetresPerUnit = 1000; // metres
        }

        /// <summary>
        /// Returns the parsed message, or null when the line is not of the given format or is
        /// malformed.
        /// </summary>
        public static object? TryParse(byte[] data, OutputFormatCode format)
        {
            try
            {
                string line = Encoding.ASCII.GetString(data);

                switch (format)
                {
                    case OutputFormatCode.ODOM:
                        return ParseOdom(line);
                    case OutputFormatCode.NMEA_DBT:
                        return ParseNmeaDepth(data, line, "DBT");
                    case OutputFormatCode.NMEA_DBS:
                        return ParseNmeaDepth(data, line, "DBS");
                    case OutputFormatCode.CEESTAR:
                        return ParseCeestar(line);
                    case OutputFormatCode.DESO_25:
                        return ParseDeso25(line);
                    case OutputFormatCode.CEEDUCER:
                        return TryNumber(line, out double depth) ? new Message { XX = depth } : null;
                    case OutputFormatCode.SONARMITE_OLD:
                        return ParseSonarmite(line.Split(' '), 8);
                    case OutputFormatCode.SONARMITE_NEW:
                        return ParseSonarmite(line.Split(','), 8);
                    case OutputFormatCode.SONARMITE_DFX:
                        return ParseSonarmite(line.Split(' '), 9);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine($"Parsing depth data failed: {e}");
            }

            return null;
        }

        public static Depths ToDepthData(object message, OutputFormatCode format)
        {
            Depths depths = default;

            if (message is Message m)
            {
                depths.XXDepth_mm = ToMillimetres(m.XX, m.MillimetresPerUnit);
                depths.HFDepth_mm = ToMillimetres(m.HF, m.MillimetresPerUnit);
                depths.LFDepth_mm = ToMillimetres(m.LF, m.MillimetresPerUnit);
            }

            return depths;
        }

        private static int? ToMillimetres(double? value, double millimetresPerUnit)
        {
            return value is double v ? (int)Math.Round(v * millimetresPerUnit, MidpointRounding.AwayFromZero) : null;
        }

        private static bool TryNumber(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Echotrac DBT: " et B 01234 01250" (unit, error flag, channel H, L or B, then one or two
        /// 5-digit depths, HF first). Echotrac SBT has a space for the channel and one depth.
        /// "et" is centimetres, "ET" tenths of feet. Flag E marks HF in error, O LF, D both.
        /// </summary>
        private static Message? ParseOdom(string line)
        {
            if (line.Length < 11 || line[0] != ' ' || line[5] != ' ')
                return null;

            string unit = line.Substring(1, 2);
            char flag = line[3];
            char channel = line[4];

            if ((unit != "et" && unit != "ET") || " EOD".IndexOf(flag) < 0 || " HLB".IndexOf(channel) < 0)
                return null;

            int expectedLength = channel == 'B' ? 17 : 11;
            if (line.Length != expectedLength || (channel == 'B' && line[11] != ' '))
                return null;

            if (!TryDigits(line.Substring(6, 5), out int first))
                return null;

            int second = 0;
            if (channel == 'B' && !TryDigits(line.Substring(12, 5), out second))
                return null;

            bool hfError = flag == 'E' || flag == 'D';
            bool lfError = flag == 'O' || flag == 'D';

            Message message = new() { MillimetresPerUnit = unit == "et" ? 10 : 30.48 };
            switch (channel)
            {
                case 'H':
                    message.HF = hfError ? null : first;
                    break;
                case 'L':
                    message.LF = lfError ? null : first;
                    break;
                case 'B':
                    message.HF = hfError ? null : first;
                    message.LF = lfError ? null : second;
                    break;
                default:
                    message.XX = flag == ' ' ? first : null;
                    break;
            }

            return message;
        }

        private static bool TryDigits(string text, out int value)
        {
            value = 0;
            return text.All(char.IsDigit) && int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// "$xxDBT,feet,f,metres,M,fathoms,F*hh" (DBS alike); the checksum is the XOR of the
        /// characters between '$' and '*', as two hex digits.
        /// </summary>
        private static Message? ParseNmeaDepth(byte[] data, string line, string sentence)
        {
            int star = line.LastIndexOf('*');
            if (!line.StartsWith("$") || star < 0 || line.Length != star + 3 || !NMEACEEEchogram.ValidateChecksum(data))
                return null;

            string[] fields = line.Substring(1, star - 1).Split(',');
            if (fields.Length != 7 || fields[0].Length != 5 || !fields[0].EndsWith(sentence) || fields[4] != "M")
                return null;

            return TryNumber(fields[3], out double metres) ? new Message { XX = metres } : null;
        }

        /// <summary>
        /// "H 12.34 L 12.56": channel prefixes, each followed by its depth in metres.
        /// </summary>
        private static Message? ParseCeestar(string line)
        {
            string[] tokens = line.Split(' ');
            if (tokens.Length != 2 && tokens.Length != 4)
                return null;

            Message message = new();
            for (int i = 0; i < tokens.Length; i += 2)
            {
                if (!TryNumber(tokens[i + 1], out double metres))
                    return null;

                if (tokens[i] == "H" && message.HF == null)
                    message.HF = metres;
                else if (tokens[i] == "L" && message.LF == null)
                    message.LF = metres;
                else
                    return null;
            }

            return message;
        }

        /// <summary>
        /// "DA 0012.34 m" (channel A, HF) or "DB 0012.34 m" (channel B, LF), in metres.
        /// </summary>
        private static Message? ParseDeso25(string line)
        {
            string[] tokens = line.Split(' ');
            if (tokens.Length != 3 || tokens[2] != "m" || !TryNumber(tokens[1], out double metres))
                return null;

            switch (tokens[0])
            {
                case "DA":
                    return new Message { HF = metres };
                case "DB":
                    return new Message { LF = metres };
                default:
                    return null;
            }
        }

        /// <summary>
        /// "id depth roll pitch heave battery qa flags", all numbers, depth in metres; the dual
        /// layout has the LF depth after the HF depth.
        /// </summary>
        private static Message? ParseSonarmite(string[] fields, int fieldCount)
        {
            if (fields.Length != fieldCount)
                return null;

            double[] values = new double[fieldCount];
            for (int i = 0; i < fieldCount; i++)
            {
                if (!TryNumber(fields[i], out values[i]))
                    return null;
            }

            return fieldCount == 9
                ? new Message { HF = values[1], LF = values[2] }
                : new Message { XX = values[1] };
        }
    }
}
