/*
 * Builds the fixed eight-byte ASCII frames sent to the connected board and parses the board's text
 * replies into typed results. Every command goes through Pack, or through PackXF when it targets
 * one of the two channels. Both prefix '*', pad with '.' and cut the frame to eight bytes, and
 * PackXF also puts the channel letter in the last byte. Each *_Response parser checks a text
 * prefix, decodes the ASCII and splits the reply apart, then returns a boxed value or struct, or
 * null when the prefix does not match or any step throws. The *_DatasetCheck methods test whether
 * a list of parsed replies is complete and in order, and GetPowerFlags and GetCOMPortID decode
 * bits of the status word that PowerStatus_Response yields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using GALLAREN.Utils;

namespace GALLAREN.Communication
{
    /// <summary>
    /// Every member is static, and the only stored state is the public DEF_* dictionaries. Parsers
    /// catch their own exceptions, write them to the debug output and report failure as null, so
    /// callers tell outcomes apart by null checks and type tests on the returned object.
    /// </summary>
    public static class Protocol
    {
        // HELLO COMMANDS
        public static byte[] HBCommand => Encoding.ASCII.GetBytes("*n......".Substring(0, 8));
        /// <summary>
        /// FindHBMatch searches for these bytes. Like HBCommand this is an expression-bodied
        /// property, so each read encodes a new array. HBCommand yields the same eight bytes as
        /// GetVersionNo_Command, "*n......".
        /// </summary>
        public static byte[] HBMatch => Encoding.ASCII.GetBytes("Rensavia");
        /// <summary>
        /// Scans the first srcLen bytes of src, so a partly filled receive buffer can be searched
        /// in place, and srcLen must not exceed src.Length. On success idx is the offset where the
        /// match begins, so two stray bytes before it give 2. On failure idx is 0 when srcLen is
        /// shorter than the pattern, and otherwise one past the last start tried.
        /// </summary>
        public static bool FindHBMatch(byte[] src, int srcLen, out int idx)
        {
            idx = 0;
            int trgLen = HBMatch.Length;

            if (srcLen < trgLen)
                return false;

            // The last possible start is srcLen - trgLen, so the inner comparison never reads
            // beyond srcLen.
            for (; idx <= srcLen - trgLen; idx++)
            {
                bool failed = false;

                for (int i2 = 0; i2 < trgLen; i2++)
                {
                    if (src[idx + i2] != HBMatch[i2])
                    {
                        failed = true;
                        break;
                    }
                }

                // Returning on the first full comparison leaves idx at the earliest occurrence.
                if (!failed)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Prefixes '*', pads with '.' to eight characters and cuts to exactly eight, so every
        /// frame is eight ASCII bytes; for example "i05" gives "*i05....". A command longer than
        /// seven characters silently loses its tail, so the fixed-width numeric fields in the
        /// setters below must stay within that length.
        /// </summary>
        public static byte[] Pack(string command)
        {
            command = "*" + command;
            command = command.PadRight(8, '.');

            return Encoding.ASCII.GetBytes(command.Substring(0, 8));
        }

        /// <summary>
        /// Builds the same frame as Pack, but inserts the channel letter at index 7 before
        /// truncating, so the letter always lands in the last byte and whatever sat at index 7 is
        /// pushed out. With "p10" and 'H', "*p10...." becomes "*p10...H." and then "*p10...H". A
        /// payload of six characters fills indices 1 to 6, so only padding is lost, while a seventh
        /// character would be displaced by the letter.
        /// </summary>
        public static byte[] PackXF(string command, char frequencyID)
        {
            command = "*" + command;
            command = command.PadRight(8, '.');
            command = command.Insert(7, $"{frequencyID}"); // 'L'/'H'

            return Encoding.ASCII.GetBytes(command.Substring(0, 8));
        }

        /// <summary>
        /// Decodes the whole array as ASCII, so bytes above 0x7F become '?'. Any trailing bytes in
        /// the array stay in the string, where the Split(' ')[^1] parsers below see them as part of
        /// the last token.
        /// </summary>
        public static string UnPack(byte[] response)
        {
            return Encoding.ASCII.GetString(response);
        }

        /// <summary>
        /// Compares raw bytes with the characters of checkStr by widening each byte, so only ASCII
        /// prefixes can match. A src shorter than the prefix returns false, and a null src throws,
        /// which every response parser here catches.
        /// </summary>
        public static bool StartsWith(byte[] src, string checkStr)
        {
            int len = checkStr.Length;

            if (src.Length < len)
                return false;

            for (int f = 0; f < len; f++)
                if (src[f] != checkStr[f]) return false;

            return true;
        }

        // CONFIGURATION COMMANDS
        public static byte[] SaveSettings_Command()
        {
            // Produces "*F......".
            return Pack($"{(char)CommandID.SAVE_SETTINGS}");
        }

        public static byte[] GetSettings_Command()
        {
            return Pack($"{(char)CommandID.GET_SETTINGS}");
        }

        public static byte[] GetSettingsOptions_Command()
        {
            // The GET_SETTINGS letter followed by '?', giving "*G?.....".
            return Pack($"{(char)CommandID.GET_SETTINGS}?");
        }

        public static byte[] GetAutoSettings_Command()
        {
            // 'H' is also the value of HF_ENABLED in CommandID, and here it serves as the command
            // letter, giving "*H......".
            return Pack($"{(char)CommandID.GET_AUTO_SETTINGS}");
        }

        public static byte[] SoftwareReset_Command()
        {
            return Pack($"{(char)CommandID.SOFTWARE_RESET}");
        }

        public static byte[] FactoryReset_Command()
        {
            return Pack($"{(char)CommandID.FACTORY_RESET}");
        }

        public static byte[] RS232Echogram_Command(bool enable)
        {
            // The flag is sent as a digit, so enable gives "*X1....." and disable gives
            // "*X0.....".
            int en = enable ? 1 : 0;
            return Pack($"{(char)CommandID.RS232_ECHOGRAM}{en}");
        }

        // INFORMATION COMMANDS
        public static byte[] GetVersionNo_Command()
        {
            return Pack($"{(char)CommandID.VERSION_NO}");
        }

        public static byte[] GetUID_Command()
        {
            // Board-info queries are 'U' followed by a one-letter BoardInfoID selector, here
            // "*UU.....".
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.UID}");
        }

        public static byte[] GetBuildType_Command()
        {
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.BUILD_TYPE}");
        }

        public static byte[] GetBoardID_Command()
        {
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.BOARD_ID}");
        }

        public static byte[] GetSamplingPingRate_Command()
        {
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.SAMPLING_PING_RATE}");
        }

        public static byte[] GetResetCondition_Command()
        {
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.RESET_CONDITION}");
        }

        public static byte[] GetBuildDate_Command()
        {
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.BUILD_DATE}");
        }

        public static byte[] GetDeviceType_Command()
        {
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.DEVICE_TYPE}");
        }

        public static byte[] GetTMR2Frequency_Command()
        {
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.TMR2_FREQUENCY}");
        }

        public static byte[] GetOVLV_Command()
        {
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.OV_LV}");
        }

        public static byte[] GetRunTime_Command()
        {
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.RUN_TIME}");
        }

        public static byte[] GetActualPingRate_Command()
        {
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.ACTUAL_PING_RATE}");
        }

        public static byte[] GetPowerStatus_Command()
        {
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.POWER_STATUS}");
        }

        public static byte[] GetBoardTemp_Command()
        {
            // Rail queries add a third letter from RailID after RAIL_INFO, for example "*UAb....".
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.RAIL_INFO}{(char)RailID.BOARD_TEMP}");
        }

        public static byte[] GetVRef_Command()
        {
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.RAIL_INFO}{(char)RailID.VREF}");
        }

        public static byte[] GetVSupply_Command()
        {
            return Pack($"{(char)CommandID.BOARD_INFO}{(char)BoardInfoID.RAIL_INFO}{(char)RailID.VSUPPLY}");
        }

        // OPERATION/SETTINGS COMMANDS
        public static byte[] SetESMaxDepth_Command(int maxDepth_mm)
        {
            // Six zero-padded digits after "*s" fill the frame exactly, so 50000 mm gives
            // "*s050000". A value above 999999 formats to seven digits, and Pack then drops the
            // last one.
            string val = maxDepth_mm.ToString("000000");
            return Pack($"{(char)CommandID.MAX_DEPTH}{val}");
        }

        public static byte[] SetESPingRate_Command(int pingRate_Hz)
        {
            // Sends two digits, so 5 Hz gives "*i05....". Three-digit values still fit in the
            // frame.
            string val = pingRate_Hz.ToString("00");
            return Pack($"{(char)CommandID.PING_RATE}{val}");
        }

        public static byte[] SetESSoundVelocity_Command(int soundVelocity_mm_s)
        {
            // The modulo keeps the number to six digits so it fits the frame. An input of 1500000
            // becomes 500000 and is sent as "*v500000".
            string val = (soundVelocity_mm_s % 1000000).ToString("000000");
            return Pack($"{(char)CommandID.SOUND_VELOCITY}{val}");
        }

        public static byte[] SetESOutputFormat_Command(int outputFormatCode)
        {
            // Sent as plain decimal with no padding, so code 3 gives "*a3.....".
            string val = outputFormatCode.ToString();
            return Pack($"{(char)CommandID.OUTPUT_FORMAT}{val}");
        }

        public static byte[] SetESBaudRate_Command(int baudRateCode)
        {
            // Same form as the output format: code 1 gives "*I1.....".
            string val = baudRateCode.ToString();
            return Pack($"{(char)CommandID.BAUD_RATE}{val}");
        }

        public static byte[] SetESRS232EchogramMode_Command(int echogramMode)
        {
            // Plain decimal, so mode 1 gives "*x1.....".
            string val = echogramMode.ToString();
            return Pack($"{(char)CommandID.RS232_ECHOGRAM_MODE}{val}");
        }

        public static byte[] SetESSEnabled_Command(char frequencyID, bool enable)
        {
            // Enabling and disabling use different command letters instead of a digit, START 'b'
            // or STOP 'h'. For 'H' with enable this gives "*b.....H".
            char val = enable ? (char)CommandID.START : (char)CommandID.STOP;
            return PackXF($"{val}", frequencyID);
        }

        public static byte[] SetESSMode_Command(char frequencyID, char modeCode)
        {
            // The mode letter follows 'c', so ModeCode.MANUAL on channel 'L' gives "*cm....L".
            string modeStr = modeCode.ToString();
            return PackXF($"{(char)CommandID.MODE}{modeStr}", frequencyID);
        }

        public static byte[] SetESSTVG_Command(char frequencyID, char tvgCode)
        {
            string tvgStr = tvgCode.ToString();
            // The TVG letter follows 'l', so TVGCode.LOG_20 on 'H' gives "*lW....H".
            return PackXF($"{(char)CommandID.TVG}{tvgStr}", frequencyID);
        }

        public static byte[] SetESSPulseCycles_Command(char frequencyID, int pulseCycles)
        {
            // Two digits, so 10 cycles on 'H' gives "*p10...H".
            string pulseStr = pulseCycles.ToString("00");
            return PackXF($"{(char)CommandID.PULSE_CYCLES}{pulseStr}", frequencyID);
        }

        public static byte[] SetESSThreshold_Command(char frequencyID, int threshold)
        {
            // Three digits, so 120 gives "*t120..H".
            string threshStr = threshold.ToString("000");
            return PackXF($"{(char)CommandID.DETECTION_THRESHOLD}{threshStr}", frequencyID);
        }

        public static byte[] SetESSGain_Command(char frequencyID, int gain)
        {
            // Three digits, so 30 gives "*g030..H".
            string gainStr = gain.ToString("000");
            return PackXF($"{(char)CommandID.GAIN}{gainStr}", frequencyID);
        }

        public static byte[] SetESSBlanking_Command(char frequencyID, int blanking_mm)
        {
            // Five digits fill indices 2 to 6, so the channel letter only displaces padding and
            // 500 mm gives "*m00500H". A six-digit value would lose its last digit to the letter.
            string blankStr = blanking_mm.ToString("00000");
            return PackXF($"{(char)CommandID.BLANKING}{blankStr}", frequencyID);
        }

        public static byte[] SetESSFrequency_Command(char frequencyID, int frequency_kHz)
        {
            // Four digits, so 200 kHz gives "*w0200.H".
            string freqStr = frequency_kHz.ToString("0000");
            return PackXF($"{(char)CommandID.FREQUENCY}{freqStr}", frequencyID);
        }

        public static byte[] SetESSDraft_Command(char frequencyID, int draft_mm)
        {
            // Same width as blanking, so 1200 mm gives "*o01200H".
            string draftStr = draft_mm.ToString("00000");
            return PackXF($"{(char)CommandID.DRAFT}{draftStr}", frequencyID);
        }

        public static byte[] SetESSIndex_Command(char frequencyID, int index_mm)
        {
            // Same width as blanking and draft, so values up to 99999 mm keep every digit.
            string indexStr = index_mm.ToString("00000");
            return PackXF($"{(char)CommandID.INDEX}{indexStr}", frequencyID);
        }

        public static byte[] SetESSFilter_Command(char frequencyID, int filterCode)
        {
            // Plain decimal, so filter code 2 on 'H' gives "*f2....H".
            string filterStr = filterCode.ToString();
            return PackXF($"{(char)CommandID.FILTER}{filterStr}", frequencyID);
        }

        // RESPONSE HANDLING
        public static bool? Ack_Response(byte[] packet)
        {
            // The "OK" test runs first, so a packet starting with "OK" is never checked for "ERR".
            // A packet matching neither prefix, or a null packet whose exception is caught, yields
            // null. Callers therefore get three outcomes: accepted, refused, or not an
            // acknowledgement at all.
            try
            {
                if (StartsWith(packet, "OK"))
                    return true;

                if (StartsWith(packet, "ERR"))
                    return false;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }

            return null;
        }

        // INFORMATION
        public struct VersionInfo
        {
            /// <summary>
            /// VersionNo_Response fills this struct. Version is the matched number text, Activation
            /// comes from the word in front of it, and DeviceType is the text that remains before
            /// that word.
            /// </summary>
            public string Version;
            public ActivationCode Activation;
            public string DeviceType;
        }

        /// <summary>
        /// Expects "&lt;device&gt; &lt;activation&gt; &lt;version&gt;" text that starts with "Cee".
        /// The version is cut off first, then the activation word, and the remainder becomes the
        /// device type. For example "CeeX Dual 2.10" gives Version "2.10", Activation DUAL and
        /// DeviceType "CeeX". Any failed step returns null rather than a partly filled struct.
        /// </summary>
        public static object VersionNo_Response(byte[] packet)
        {
            VersionInfo ret = new VersionInfo();
            string temp;
            Match match;

            try
            {
                if (!StartsWith(packet, "Cee"))
                    return null;

                temp = UnPack(packet);
                // '.' in the pattern matches any character, and the repeated group extends the
                // match, so "2.10.3" is taken whole. Only the first match in the text is used.
                match = Regex.Match(temp, "(\\d+.\\d+)(.\\d+)*");

                if (!match.Success)
                    return null;

                ret.Version = match.Value;
                // Removing from the match index to the end drops the version and anything after
                // it, so the activation word must come before the version to be found.
                temp = temp.Remove(match.Index);

                // The words are tested in the order HF, LF, Dual, so text containing several of
                // them counts as the first found. Removal searches for the word with a leading
                // space. If the word occurs only without one, IndexOf returns -1, Remove throws,
                // and the caught exception makes the result null.
                if (temp.Contains("HF"))
                {
                    ret.Activation = ActivationCode.HF_ONLY;
                    temp = temp.Remove(temp.IndexOf(" HF"));
                }
                else if (temp.Contains("LF"))
                {
                    ret.Activation = ActivationCode.LF_ONLY;
                    temp = temp.Remove(temp.IndexOf(" LF"));
                }
                else if (temp.Contains("Dual"))
                {
                    ret.Activation = ActivationCode.DUAL;
                    temp = temp.Remove(temp.IndexOf(" Dual"));
                }
                else
                    return null;

                if (string.IsNullOrEmpty(temp))
                    return null;

                // Rewrites one fixed word in upper case and keeps the rest of the device text as
                // received.
                temp = temp.Replace("Rensavia", "RENSAVIA");
                ret.DeviceType = temp;

                return ret;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Takes the last space-separated token, prefixes it with "CL" and cuts it to ten
        /// characters, so at most eight characters of the reported value survive. For example "UID:
        /// 123456789" gives "CL12345678".
        /// </summary>
        public static object UID_Response(byte[] packet)
        {
            string uid, temp;

            try
            {
                if (!StartsWith(packet, "UID"))
                    return null;

                temp = UnPack(packet);
                uid = temp.Split(' ')[^1];
                uid = "CL" + uid;

                if (uid.Length > 10)
                    uid = uid[..10];

                return uid;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Parses the last token as a decimal int with invariant culture. A non-numeric or
        /// out-of-range token throws inside the try, and the method returns null. The int is
        /// returned boxed so every parser shares the same object-returning shape.
        /// </summary>
        public static object RunTime_Response(byte[] packet)
        {
            int time;
            string temp, val;

            try
            {
                if (!StartsWith(packet, "Runtime:"))
                    return null;

                temp = UnPack(packet);
                val = temp.Split(' ')[^1];
                time = int.Parse(val, CultureInfo.InvariantCulture);

                return time;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Same steps as RunTime_Response but parses a double, so "Ping Rate: 9.5" yields 9.5.
        /// Invariant culture makes '.' the decimal separator regardless of the machine's locale.
        /// </summary>
        public static object ActualPingRate_Response(byte[] packet)
        {
            double rate;
            string temp, val;

            try
            {
                if (!StartsWith(packet, "Ping Rate:"))
                    return null;

                temp = UnPack(packet);
                val = temp.Split(' ')[^1];
                rate = double.Parse(val, CultureInfo.InvariantCulture);

                return rate;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Parses the last token as hexadecimal, so "Status: 01000005" gives 0x01000005. That value
        /// has bits 0, 2 and 24 set, which GetPowerFlags and GetCOMPortID decode.
        /// </summary>
        public static object PowerStatus_Response(byte[] packet)
        {
            uint status;
            string temp, val;

            try
            {
                if (!StartsWith(packet, "Status:"))
                    return null;

                temp = UnPack(packet);
                val = temp.Split(' ')[^1];
                status = Convert.ToUInt32(val, 16);

                return status;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }

            return null;
        }
        
        /// <summary>
        /// Uses the same last-token double parse as VRef_Response and VSupply_Response, and only
        /// the required prefix differs.
        /// </summary>
        public static object BoardTemp_Response(byte[] packet)
        {
            double val;
            string temp, str;

            try
            {
                if (!StartsWith(packet, "BoardTemp:"))
                    return null;

                temp = UnPack(packet);
                str = temp.Split(' ')[^1];
                val = double.Parse(str, CultureInfo.InvariantCulture);

                return val;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Returns the last token as a double, or null when the "VRef:" prefix is missing or the
        /// number does not parse.
        /// </summary>
        public static object VRef_Response(byte[] packet)
        {
            double val;
            string temp, str;

            try
            {
                if (!StartsWith(packet, "VRef:"))
                    return null;

                temp = UnPack(packet);
                str = temp.Split(' ')[^1];
                val = double.Parse(str, CultureInfo.InvariantCulture);

                return val;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Returns the last token as a double, or null when the "VSupply:" prefix is missing or the
        /// number does not parse.
        /// </summary>
        public static object VSupply_Response(byte[] packet)
        {
            double val;
            string temp, str;

            try
            {
                if (!StartsWith(packet, "VSupply:"))
                    return null;

                temp = UnPack(packet);
                str = temp.Split(' ')[^1];
                val = double.Parse(str, CultureInfo.InvariantCulture);

                return val;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }

            return null;
        }

        // OPERATION/SETTINGS
        public enum ESID : int
        {
            /// <summary>
            /// The single-channel parsers compare packet[1] against these letter values and cast it
            /// to ESID to record which channel a reply describes.
            /// </summary>
            HIGH = 'H',
            LOW = 'L'
        }

        public struct ESCommonValues
        {
            /// <summary>
            /// ESSettings_Response fills these fields from a reply whose second byte is 'i'. A
            /// field whose token is missing stays 0 or false, which cannot be told apart from a
            /// reported zero.
            /// </summary>
            public int MaxDepth_mm;
            public int PingRate_Hz;
            public int SoundVelocity_mm_s;
            public int OutputFormatCode;
            public int BaudRateCode;
            public int RS232EchogramMode;
            public bool HFEnabled;
            public bool LFEnabled;
        }

        public struct ESSingleValues
        {
            /// <summary>
            /// Set from packet[1]. The remaining fields come from tokens whose second character is
            /// the command letter.
            /// </summary>
            public ESID ID;

            public char ModeCode;
            public char TVGCode;
            public int PulseCycles;
            public int Threshold;
            public int Gain;
            public int Blanking_mm;
            public int Frequency_kHz;
            public int Draft_mm;
            public int Index_mm;
        }

        /// <summary>
        /// Parses a settings reply that starts with '*' and splits the rest on ','. If the next
        /// byte is 'i', each token is a command letter plus a value for the shared settings. If it
        /// is 'H' or 'L', each token is the channel letter, a command letter and a value for that
        /// channel. Tokens with unknown letters are skipped, and the struct is returned only if at
        /// least one token was recognised.
        /// </summary>
        public static object ESSettings_Response(byte[] packet)
        {
            bool fail = true;

            try
            {
                // packet[0] and packet[1] are read without a length check, so a packet shorter
                // than two bytes throws, is caught, and gives null.
                if (packet[0] != '*')
                    return null;

                string response = UnPack(packet);
                // The range drops only the leading '*', so the first token begins with packet[1]
                // itself, and in the common branch the 'i' is read as the ping rate. For example
                // "*i10,s050000" splits into "i10" and "s050000".
                string[] tokens = response[1..^0].Split(',');

                if (packet[1] == (char)CommandID.PING_RATE)
                {
                    ESCommonValues vals = default;

                    for (int j = 0; j < tokens.Length; j++)
                    {
                        // An empty token, such as one produced by ",,", throws here and turns the
                        // whole reply into null.
                        char ch = tokens[j][0];
                        string val = tokens[j][1..];

                        switch ((CommandID)ch)
                        {
                            case CommandID.MAX_DEPTH:
                                vals.MaxDepth_mm = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            case CommandID.PING_RATE:
                                vals.PingRate_Hz = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            case CommandID.SOUND_VELOCITY:
                                vals.SoundVelocity_mm_s = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            // The number is passed through DataHelper.BaudRate_To_Code before it
                            // is stored, whereas ESSettingsOptions_Response stores this field
                            // unchanged.
                            case CommandID.BAUD_RATE:
                                int baudRate = int.Parse(val, CultureInfo.InvariantCulture);
                                vals.BaudRateCode = DataHelper.BaudRate_To_Code(baudRate);
                                break;

                            case CommandID.OUTPUT_FORMAT:
                                vals.OutputFormatCode = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            case CommandID.RS232_ECHOGRAM_MODE:
                                vals.RS232EchogramMode = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            // GET_AUTO_SETTINGS and HF_ENABLED share the value 'H', and a switch
                            // cannot hold two labels with the same constant, so this label handles
                            // the HF enabled flag. Only the value 1 counts as enabled.
                            case CommandID.GET_AUTO_SETTINGS:
                                vals.HFEnabled = int.Parse(val, CultureInfo.InvariantCulture) == 1;
                                break;

                            case CommandID.LF_ENABLED:
                                vals.LFEnabled = int.Parse(val, CultureInfo.InvariantCulture) == 1;
                                break;

                            default:
                                // continue skips fail = false, so unrecognised tokens do not count
                                // toward success.
                                continue;
                        }

                        fail = false;
                    }

                    // If no token matched, control falls through to return null. The same happens
                    // when packet[1] is none of 'i', 'H' or 'L'.
                    if (!fail)
                        return vals;
                }
                else if (packet[1] == (char)ESID.HIGH || packet[1] == (char)ESID.LOW)
                {
                    ESSingleValues vals = default;
                    vals.ID = (ESID)packet[1];

                    for (int j = 0; j < tokens.Length; j++)
                    {
                        // Character 0 is the channel letter and is not checked here; only the
                        // command letter at index 1 is used. For example "*Hcm,Hp10" gives
                        // ModeCode 'm' and PulseCycles 10.
                        char ch = tokens[j][1];
                        string val = tokens[j][2..];

                        switch ((CommandID)ch)
                        {
                            case CommandID.MODE:
                                // Mode and TVG keep only the first character of the value as the
                                // code letter, so an empty value throws and voids the reply.
                                vals.ModeCode = val[0];
                                break;

                            case CommandID.TVG:
                                vals.TVGCode = val[0];
                                break;

                            case CommandID.PULSE_CYCLES:
                                vals.PulseCycles = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            case CommandID.DETECTION_THRESHOLD:
                                vals.Threshold = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            case CommandID.GAIN:
                                vals.Gain = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            case CommandID.BLANKING:
                                vals.Blanking_mm = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            case CommandID.FREQUENCY:
                                vals.Frequency_kHz = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            case CommandID.DRAFT:
                                vals.Draft_mm = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            case CommandID.INDEX:
                                vals.Index_mm = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            default:
                                continue;
                        }

                        fail = false;
                    }

                    if (!fail)
                        return vals;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Order matters: index 0 must hold the common values, 1 the high channel and 2 the low
        /// channel. Entries after the third are not examined.
        /// </summary>
        public static bool ESSettings_DatasetCheck(List<object> dataset)
        {
            // Only checks whether the list is complete
            if (dataset.Count < 3) return false;

            if (dataset[0] is ESCommonValues commonVals &&
                dataset[1] is ESSingleValues highVals && highVals.ID == ESID.HIGH &&
                dataset[2] is ESSingleValues lowVals && lowVals.ID == ESID.LOW)
                return true;

            return false;
        }

        public struct ESCommonValuesAndOptions
        {
            /// <summary>
            /// Each setting has either a _Min/_Max pair taken from the bracketed range in the reply
            /// or a _Dict that maps display text to code.
            /// </summary>
            public int MaxDepth_mm;
            public int MaxDepth_mm_Min;
            public int MaxDepth_mm_Max;
            public int PingRate_Hz;
            public int PingRate_Hz_Min;
            public int PingRate_Hz_Max;
            public int SoundVelocity_mm_s;
            public int SoundVelocity_mm_s_Min;
            public int SoundVelocity_mm_s_Max;
            public int OutputFormatCode;
            public Dictionary<string, int> OutputFormat_Dict;
            public int BaudRateCode;
            public Dictionary<string, int> BaudRate_Dict;
            public int RS232EchogramMode;
            public Dictionary<string, int> RS232EchogramMode_Dict;
            public bool HFEnabled;
            public bool LFEnabled;
        }

        public struct ESSingleValuesAndOptions
        {
            /// <summary>
            /// Filled like ESSingleValues, with a range or a text-to-code dictionary added for each
            /// setting from the bracketed part of its token.
            /// </summary>
            public ESID ID;

            public char ModeCode;
            public Dictionary<string, char> ModeCode_Dict;
            public char TVGCode;
            public Dictionary<string, char> TVGCode_Dict;
            public int PulseCycles;
            public int PulseCycles_Min;
            public int PulseCycles_Max;
            public int Threshold;
            public int Threshold_Min;
            public int Threshold_Max;
            public int Gain;
            public int Gain_Min;
            public int Gain_Max;
            public int Blanking_mm;
            public int Blanking_mm_Min;
            public int Blanking_mm_Max;
            public int Frequency_kHz;
            public int Frequency_kHz_Min;
            public int Frequency_kHz_Max;
            public int Draft_mm;
            public int Draft_mm_Min;
            public int Draft_mm_Max;
            public int Index_mm;
            public int Index_mm_Min;
            public int Index_mm_Max;
        }

        /// <summary>
        /// The DEF_* tables are built from enum names and have the same key and value types as the
        /// _Dict fields filled from an options reply. They are public, writable static fields, and
        /// here "DISABLED" maps to 0 and "ENABLED" to 1.
        /// </summary>
        public static Dictionary<string, int> DEF_RS232EchogramMode_Dict = new()
        {
            { RS232EchogramMode.DISABLED.ToString(), (int)RS232EchogramMode.DISABLED },
            { RS232EchogramMode.ENABLED.ToString(), (int)RS232EchogramMode.ENABLED }
        };

        /// <summary>
        /// Underscores in the enum names become spaces, so NMEA_DBT is listed as "NMEA DBT" with
        /// code 2. Codes start at 1, following OutputFormatCode.
        /// </summary>
        public static Dictionary<string, int> DEF_OutputFormat_Dict = new()
        {
            { OutputFormatCode.ODOM.ToString().Replace('_', ' '), (int)OutputFormatCode.ODOM},
            { OutputFormatCode.NMEA_DBT.ToString().Replace('_', ' '), (int)OutputFormatCode.NMEA_DBT},
            { OutputFormatCode.NMEA_DBS.ToString().Replace('_', ' '), (int)OutputFormatCode.NMEA_DBS},
            { OutputFormatCode.CEESTAR.ToString().Replace('_', ' '), (int)OutputFormatCode.CEESTAR},
            { OutputFormatCode.DESO_25.ToString().Replace('_', ' '), (int)OutputFormatCode.DESO_25},
            { OutputFormatCode.CEEDUCER.ToString().Replace('_', ' '), (int)OutputFormatCode.CEEDUCER},
            { OutputFormatCode.SONARMITE_OLD.ToString().Replace('_', ' '), (int)OutputFormatCode.SONARMITE_OLD},
            { OutputFormatCode.SONARMITE_NEW.ToString().Replace('_', ' '), (int)OutputFormatCode.SONARMITE_NEW},
            { OutputFormatCode.SONARMITE_DFX.ToString().Replace('_', ' '), (int)OutputFormatCode.SONARMITE_DFX},
        };

        /// <summary>
        /// Keeps only the text after the last underscore, so BAUD_4800 becomes "4800" with code 0
        /// and BAUD_115200 becomes "115200" with code 5.
        /// </summary>
        public static Dictionary<string, int> DEF_BaudRate_Dict = new()
        {
            { BaudRateCode.BAUD_4800.ToString().Split('_')[^1], (int)BaudRateCode.BAUD_4800},
            { BaudRateCode.BAUD_9600.ToString().Split('_')[^1], (int)BaudRateCode.BAUD_9600},
            { BaudRateCode.BAUD_19200.ToString().Split('_')[^1], (int)BaudRateCode.BAUD_19200},
            { BaudRateCode.BAUD_38400.ToString().Split('_')[^1], (int)BaudRateCode.BAUD_38400},
            { BaudRateCode.BAUD_57600.ToString().Split('_')[^1], (int)BaudRateCode.BAUD_57600},
            { BaudRateCode.BAUD_115200.ToString().Split('_')[^1], (int)BaudRateCode.BAUD_115200}
        };

        /// <summary>
        /// The HF table includes Shallow, while DEF_LFMode_Dict lists only Auto and Manual.
        /// </summary>
        public static Dictionary<string, char> DEF_HFMode_Dict = new()
        {
            { "Auto", (char)ModeCode.AUTO },
            { "Manual", (char)ModeCode.MANUAL },
            { "Shallow", (char)ModeCode.SHALLOW }
        };

        public static Dictionary<string, char> DEF_LFMode_Dict = new()
        {
            { "Auto", (char)ModeCode.AUTO },
            { "Manual", (char)ModeCode.MANUAL }
        };

        /// <summary>
        /// Values are the TVGCode letters, and TVGCode.INVALID is left out.
        /// </summary>
        public static Dictionary<string, char> DEF_TVG_Dict = new()
        {
            { "Off", (char)TVGCode.OFF },
            { "Log 10", (char)TVGCode.LOG_10},
            { "Log 20", (char)TVGCode.LOG_20}
        };

        /// <summary>
        /// Accepts both reply forms. A '*' reply is passed to ESSettings_Response and returns the
        /// plain structs, and a '?' reply is parsed here. Each '?' token is a letter, the current
        /// value, then a bracketed list split on '|': either two numbers giving minimum and
        /// maximum, or "code:text" pairs for a choice. Every token must contain both brackets,
        /// including the enabled flags, because the slicing runs before the switch, and a missing
        /// bracket throws and voids the reply.
        /// </summary>
        public static object ESSettingsOptions_Response(byte[] packet)
        {
            bool fail = true;

            try
            {
                if (packet[0] == '*')
                    return ESSettings_Response(packet);

                if (packet[0] != '?')
                    return null;

                string response = UnPack(packet);
                string[] tokens = response[1..^0].Split(',');

                if (packet[1] == (char)CommandID.PING_RATE)
                {
                    ESCommonValuesAndOptions vals = default;

                    for (int j = 0; j < tokens.Length; j++)
                    {
                        char ch = tokens[j][0];
                        int open = tokens[j].IndexOf('[');
                        int close = tokens[j].IndexOf(']');
                        // For "s050000[01000|200000]", '[' is at index 7, so val is "050000" and
                        // opts is {"01000", "200000"}. That gives 50000 with a range of 1000 to
                        // 200000.
                        string val = tokens[j][1..open];
                        string[] opts = tokens[j][(open + 1)..close].Split('|');

                        switch ((CommandID)ch)
                        {
                            case CommandID.MAX_DEPTH:
                                vals.MaxDepth_mm = int.Parse(val, CultureInfo.InvariantCulture);
                                vals.MaxDepth_mm_Min = int.Parse(opts[0], CultureInfo.InvariantCulture);
                                vals.MaxDepth_mm_Max = int.Parse(opts[1], CultureInfo.InvariantCulture);
                                break;

                            case CommandID.PING_RATE:
                                vals.PingRate_Hz = int.Parse(val, CultureInfo.InvariantCulture);
                                vals.PingRate_Hz_Min = int.Parse(opts[0], CultureInfo.InvariantCulture);
                                vals.PingRate_Hz_Max = int.Parse(opts[1], CultureInfo.InvariantCulture);
                                break;

                            case CommandID.SOUND_VELOCITY:
                                vals.SoundVelocity_mm_s = int.Parse(val, CultureInfo.InvariantCulture);
                                vals.SoundVelocity_mm_s_Min = int.Parse(opts[0], CultureInfo.InvariantCulture);
                                vals.SoundVelocity_mm_s_Max = int.Parse(opts[1], CultureInfo.InvariantCulture);
                                break;

                            case CommandID.BAUD_RATE:
                                // Stored as received, without the BaudRate_To_Code conversion that
                                // ESSettings_Response applies.
                                vals.BaudRateCode = int.Parse(val, CultureInfo.InvariantCulture);

                                vals.BaudRate_Dict = new();

                                foreach (string opt in opts)
                                {
                                    // For "I3[0:4800|1:9600]" the result is code 3 and
                                    // BaudRate_Dict {"4800": 0, "9600": 1}. The part before ':' is
                                    // the code and the part after is the key, whatever the
                                    // variable names suggest. A repeated text makes Add throw, and
                                    // the whole reply becomes null.
                                    string[] vals_txts = opt.Split(':');
                                    string nameStr = vals_txts[0];
                                    string txtStr = vals_txts[1];

                                    vals.BaudRate_Dict.Add(txtStr, int.Parse(nameStr, CultureInfo.InvariantCulture));
                                }

                                break;

                            case CommandID.OUTPUT_FORMAT:
                                vals.OutputFormatCode = int.Parse(val, CultureInfo.InvariantCulture);

                                vals.OutputFormat_Dict = new();

                                foreach (string opt in opts)
                                {
                                    string[] vals_txts = opt.Split(':');
                                    string nameStr = vals_txts[0];
                                    string txtStr = vals_txts[1];

                                    vals.OutputFormat_Dict.Add(txtStr, int.Parse(nameStr, CultureInfo.InvariantCulture));
                                }

                                break;

                            case CommandID.RS232_ECHOGRAM_MODE:
                                vals.RS232EchogramMode = int.Parse(val, CultureInfo.InvariantCulture);

                                vals.RS232EchogramMode_Dict = new();

                                foreach (string opt in opts)
                                {
                                    string[] vals_txts = opt.Split(':');
                                    string nameStr = vals_txts[0];
                                    string txtStr = vals_txts[1];

                                    vals.RS232EchogramMode_Dict.Add(txtStr, int.Parse(nameStr, CultureInfo.InvariantCulture));
                                }

                                break;

                            case CommandID.GET_AUTO_SETTINGS:
                                vals.HFEnabled = int.Parse(val, CultureInfo.InvariantCulture) == 1;
                                break;

                            case CommandID.LF_ENABLED:
                                vals.LFEnabled = int.Parse(val, CultureInfo.InvariantCulture) == 1;
                                break;

                            default:
                                continue;
                        }

                        fail = false;
                    }

                    if (!fail)
                        return vals;
                }
                else if (packet[1] == (char)ESID.HIGH || packet[1] == (char)ESID.LOW)
                {
                    ESSingleValuesAndOptions vals = default;
                    vals.ID = (ESID)packet[1];

                    for (int j = 0; j < tokens.Length; j++)
                    {
                        // Same layout as the common branch, shifted one place for the leading
                        // channel letter, so val starts at index 2. For example
                        // "Hcm[a:Auto|m:Manual]" gives ModeCode 'm' and ModeCode_Dict {"Auto":
                        // 'a', "Manual": 'm'}.
                        int ch = tokens[j][1];
                        int open = tokens[j].IndexOf('[');
                        int close = tokens[j].IndexOf(']');
                        string val = tokens[j][2..open];
                        string[] opts = tokens[j][(open + 1)..close].Split('|');

                        switch ((CommandID)ch)
                        {
                            case CommandID.MODE:
                                vals.ModeCode = val[0];

                                vals.ModeCode_Dict = new();

                                foreach (string opt in opts)
                                {
                                    string[] vals_txts = opt.Split(':');
                                    string nameStr = vals_txts[0];
                                    string txtStr = vals_txts[1];

                                    // Only the first character of the code part is kept, as the
                                    // code letter.
                                    vals.ModeCode_Dict.Add(txtStr, nameStr[0]);
                                }

                                break;

                            case CommandID.TVG:
                                vals.TVGCode = val[0];

                                vals.TVGCode_Dict = new();

                                foreach (string opt in opts)
                                {
                                    string[] vals_txts = opt.Split(':');
                                    string nameStr = vals_txts[0];
                                    string txtStr = vals_txts[1];

                                    vals.TVGCode_Dict.Add(txtStr, nameStr[0]);
                                }

                                break;

                            case CommandID.PULSE_CYCLES:
                                vals.PulseCycles = int.Parse(val, CultureInfo.InvariantCulture);
                                vals.PulseCycles_Min = int.Parse(opts[0], CultureInfo.InvariantCulture);
                                vals.PulseCycles_Max = int.Parse(opts[1], CultureInfo.InvariantCulture);
                                break;

                            case CommandID.DETECTION_THRESHOLD:
                                vals.Threshold = int.Parse(val, CultureInfo.InvariantCulture);
                                vals.Threshold_Min = int.Parse(opts[0], CultureInfo.InvariantCulture);
                                vals.Threshold_Max = int.Parse(opts[1], CultureInfo.InvariantCulture);
                                break;

                            case CommandID.GAIN:
                                vals.Gain = int.Parse(val, CultureInfo.InvariantCulture);
                                vals.Gain_Min = int.Parse(opts[0], CultureInfo.InvariantCulture);
                                vals.Gain_Max = int.Parse(opts[1], CultureInfo.InvariantCulture);
                                break;

                            case CommandID.BLANKING:
                                vals.Blanking_mm = int.Parse(val, CultureInfo.InvariantCulture);
                                vals.Blanking_mm_Min = int.Parse(opts[0], CultureInfo.InvariantCulture);
                                vals.Blanking_mm_Max = int.Parse(opts[1], CultureInfo.InvariantCulture);
                                break;

                            case CommandID.FREQUENCY:
                                vals.Frequency_kHz = int.Parse(val, CultureInfo.InvariantCulture);
                                vals.Frequency_kHz_Min = int.Parse(opts[0], CultureInfo.InvariantCulture);
                                vals.Frequency_kHz_Max = int.Parse(opts[1], CultureInfo.InvariantCulture);
                                break;

                            case CommandID.DRAFT:
                                vals.Draft_mm = int.Parse(val, CultureInfo.InvariantCulture);
                                vals.Draft_mm_Min = int.Parse(opts[0], CultureInfo.InvariantCulture);
                                vals.Draft_mm_Max = int.Parse(opts[1], CultureInfo.InvariantCulture);
                                break;

                            case CommandID.INDEX:
                                vals.Index_mm = int.Parse(val, CultureInfo.InvariantCulture);
                                vals.Index_mm_Min = int.Parse(opts[0], CultureInfo.InvariantCulture);
                                vals.Index_mm_Max = int.Parse(opts[1], CultureInfo.InvariantCulture);
                                break;

                            default:
                                continue;
                        }

                        fail = false;
                    }

                    if (!fail)
                        return vals;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Accepts either a complete options triple or, failing that, a complete plain triple
        /// through ESSettings_DatasetCheck, matching the two kinds of result
        /// ESSettingsOptions_Response can return. A list that mixes the two struct types is
        /// rejected.
        /// </summary>
        public static bool ESSettingsOptions_DatasetCheck(List<object> dataset)
        {
            // Only checks whether the list is complete
            if (dataset.Count < 3) return false;

            if (dataset[0] is ESCommonValuesAndOptions commonValsNOpts &&
                dataset[1] is ESSingleValuesAndOptions highValsNOpts && highValsNOpts.ID == ESID.HIGH &&
                dataset[2] is ESSingleValuesAndOptions lowValsNOpts && lowValsNOpts.ID == ESID.LOW)
                return true;
            else if (ESSettings_DatasetCheck(dataset))
                return true;

            return false;
        }

        public struct ESAutoValues
        {
            /// <summary>
            /// The nullable fields let a caller tell a missing token from a reported zero, which
            /// ESCommonValues and ESSingleValues cannot do.
            /// </summary>
            public ESID? ID;

            public int? PulseCycles;
            public int? Threshold;
            public int? Gain;
        }

        /// <summary>
        /// Each token is the channel letter, a command letter, then the value. For example
        /// "*Hp10,Ht120,Lg050" gives ID HIGH, PulseCycles 10 and Threshold 120, and leaves Gain
        /// null. The 'L' token is ignored because only tokens for the packet's own channel are
        /// read. The result is null when no token for that channel was recognised.
        /// </summary>
        public static object ESAutoSettings_Response(byte[] packet)
        {
            ESAutoValues vals = default;
            bool fail = true;

            try
            {
                if (packet[0] != '*')
                    return null;

                if (packet[1] != (char)ESID.HIGH && packet[1] != (char)ESID.LOW)
                    return null;

                string response = UnPack(packet);
                vals.ID = (ESID)packet[1];
                // ID is set before the loop because the comparison inside the loop reads it.
                string[] tokens = response[1..^0].Split(',');

                for (int j = 0; j < tokens.Length; j++)
                {
                    char ch = tokens[j][0];
                    // A token shorter than two characters throws here, and the whole reply becomes
                    // null.
                    char ch2 = tokens[j][1];
                    string val = tokens[j][2..];

                    // The char widens to an int and is compared with the channel letter's value,
                    // so tokens for the other channel fail and leave fail untouched.
                    if (ch == (int?)vals.ID)
                    {
                        switch ((CommandID)ch2)
                        {
                            case CommandID.PULSE_CYCLES:
                                vals.PulseCycles = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            case CommandID.DETECTION_THRESHOLD:
                                vals.Threshold = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            case CommandID.GAIN:
                                vals.Gain = int.Parse(val, CultureInfo.InvariantCulture);
                                break;

                            default:
                                continue;
                        }

                        fail = false;
                    }
                }

                if (fail)
                    return null;

                return vals;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// Index 0 must be the high channel and index 1 the low channel. Further entries are not
        /// examined.
        /// </summary>
        public static bool ESAutoSettings_DatasetCheck(List<object> dataset)
        {
            // Only checks whether the list is complete
            if (dataset.Count < 2) return false;

            if (dataset[0] is ESAutoValues highVals && highVals.ID == ESID.HIGH &&
                dataset[1] is ESAutoValues lowVals && lowVals.ID == ESID.LOW)
                return true;
            
            return false;
        }

        // ENUMS
        private enum CommandID : int
        {
            /// <summary>
            /// The same letters serve as command bytes in the *_Command builders and as the keys
            /// that reply tokens are matched against, so changing a value changes both directions.
            /// GET_AUTO_SETTINGS and HF_ENABLED share 'H'.
            /// </summary>
            SAVE_SETTINGS = 'F',
            GET_SETTINGS = 'G',
            GET_AUTO_SETTINGS = 'H',
            SOFTWARE_RESET = 'Z',
            FACTORY_RESET = 'R',
            BUCK_BOOST = 'd',
            DRIVE_VOLTAGE = 'D',
            RS232_ECHOGRAM = 'X',
            VERSION_NO = 'n',
            BOARD_INFO = 'U',
            MAX_DEPTH = 's',
            PING_RATE = 'i',
            SOUND_VELOCITY = 'v',
            OUTPUT_FORMAT = 'a',
            BAUD_RATE = 'I',
            RS232_ECHOGRAM_MODE = 'x',
            HF_ENABLED = 'H',
            LF_ENABLED = 'L',
            START = 'b',
            STOP = 'h',
            MODE = 'c',
            TVG = 'l',
            PULSE_CYCLES = 'p',
            DETECTION_THRESHOLD = 't',
            GAIN = 'g',
            BLANKING = 'm',
            FREQUENCY = 'w',
            DRAFT = 'o',
            INDEX = 'q',
            FILTER = 'f',
            SPECIAL = 'S'
        }

        private enum BoardInfoID : int
        {
            /// <summary>
            /// Selector letter that follows 'U' in board-info queries. RAIL_INFO additionally needs
            /// a RailID letter after it.
            /// </summary>
            UID = 'U',
            BUILD_TYPE = 'L',
            BOARD_ID = 'B',
            SAMPLING_PING_RATE = 'F',
            RESET_CONDITION = 'R',
            BUILD_DATE = 'D',
            DEVICE_TYPE = 'T',
            TMR2_FREQUENCY = 'W',
            OV_LV = 'V',
            RUN_TIME = 'C',
            ACTUAL_PING_RATE = 'P',
            POWER_STATUS = 'S',

            RAIL_INFO = 'A'
        }

        private enum RailID : int
        {
            /// <summary>
            /// Third letter of a rail query, after "UA".
            /// </summary>
            BOARD_TEMP = 'b',
            HF_RAIL = 'h',
            LF_RAIL = 'l',
            VREF = 'r',
            VSUPPLY = 's'
        }

        public struct PowerFlags
        {
            /// <summary>
            /// GetPowerFlags fills these fields from bits of the status word.
            /// </summary>
            public bool PowerOK;
            public bool PowerUnlimited;
            public bool SurgeStopperOK;
            public bool BuckBoostOn;
            public bool ChargerEnabled;
        }

        public enum COMPortIDs : int
        {
            /// <summary>
            /// GetCOMPortID returns only UNKNOWN, USB_1 or USB_2.
            /// </summary>
            UNKNOWN,
            RS232_SMART,
            RS232_PRIMARY,
            RS232_SECONDARY,
            USB_1,
            USB_2,
        }

        public enum ActivationCode : int
        {
            /// <summary>
            /// VersionNo_Response sets this from the HF, LF or Dual word. NONE is the zero value a
            /// new VersionInfo starts with.
            /// </summary>
            NONE = 0,
            HF_ONLY = 1,
            LF_ONLY = 2,
            DUAL = 3
        }

        public enum BaudRateCode : int
        {
            /// <summary>
            /// Codes 0 to 5 in ascending rate order, used as the values of DEF_BaudRate_Dict.
            /// INVALID is 6.
            /// </summary>
            BAUD_4800 = 0,
            BAUD_9600,
            BAUD_19200,
            BAUD_38400,
            BAUD_57600,
            BAUD_115200,
            INVALID
        }

        public enum OutputFormatCode : int
        {
            /// <summary>
            /// Starts at 1, so INVALID is 10.
            /// </summary>
            ODOM = 1,
            NMEA_DBT,
            NMEA_DBS,
            CEESTAR,
            DESO_25,
            CEEDUCER,
            SONARMITE_OLD,
            SONARMITE_NEW,
            SONARMITE_DFX,
            INVALID
        }

        public enum ModeCode : int
        {
            /// <summary>
            /// Letters sent after 'c' by SetESSMode_Command and stored as ModeCode by the parsers.
            /// </summary>
            AUTO = 'a',
            MANUAL = 'm',
            SHALLOW = 's'
        }

        public enum TVGCode : int
        {
            /// <summary>
            /// Letters sent after 'l' by SetESSTVG_Command.
            /// </summary>
            OFF = 'N',
            LOG_10 = 'T',
            LOG_20 = 'W',
            INVALID = 'X'
        }

        public enum RS232EchogramMode : int
        {
            /// <summary>
            /// DISABLED is 0 and ENABLED is 1, the values listed in DEF_RS232EchogramMode_Dict.
            /// </summary>
            DISABLED,
            ENABLED
        }

        // OPERATION FUNCTIONS
        public static PowerFlags GetPowerFlags(uint powerStatus)
        {
            // Bits 0 to 3 map one to one onto the first four flags. ChargerEnabled shifts by one
            // and masks with 0b1011, so it is set when any of bits 1, 2 or 4 of the word is set.
            // So 0x10 sets only ChargerEnabled, and 0x05 sets PowerOK, SurgeStopperOK and
            // ChargerEnabled.
            return new PowerFlags()
            {
                PowerOK = ((powerStatus >> 0) & 0b1) != 0,
                PowerUnlimited = ((powerStatus >> 1) & 0b1) != 0,
                SurgeStopperOK = ((powerStatus >> 2) & 0b1) != 0,
                BuckBoostOn = ((powerStatus >> 3) & 0b1) != 0,
                ChargerEnabled = ((powerStatus >> 1) & 0b1011) != 0b00,
            };
        }

        /// <summary>
        /// Bit 24 is tested before bit 25, so a word with both set reports USB_1, and a word with
        /// neither gives UNKNOWN. For example 0x01000005 gives USB_1.
        /// </summary>
        public static COMPortIDs GetCOMPortID(uint powerStatus)
        {
            if (((powerStatus >> 24) & 0b1) != 0)
                return COMPortIDs.USB_1;
            else if (((powerStatus >> 25) & 0b1) != 0)
                return COMPortIDs.USB_2;

            return COMPortIDs.UNKNOWN;
        }
    }
}
