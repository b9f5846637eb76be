/*
 * Recognises and decodes echogram sentences that start with "$PCEEE": a comma-separated text
 * header, then raw sample bytes, then a two-digit hex XOR checksum. EchogramParser.TryParse calls
 * Identify to check the prefix and checksum, and only then calls Parse. Parse reads nine header
 * fields, cuts out the binary payload and passes it to DecodeEchogram. Decoding rewrites the
 * samples in place as one byte per sample and updates the header to match. Each stage logs a
 * failure to the debug output and returns false or null instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace GALLAREN.Communication
{
    public class EchogramParser
    {
        public EchogramParser()
        {
        }

        /// <summary>
        /// For packets that are not this sentence type, both the result and echogram are null.
        /// </summary>
        public static EchogramHeader? TryParse(byte[] packet, out byte[]? echogram)
        {
            echogram = null;

            if (NMEACEEEchogram.Identify(packet))
            {
                return NMEACEEEchogram.Parse(packet, out echogram);
            }
            else
            {
                return null;
            }
        }
    }

    public static class NMEACEEEchogram
    {
        public static bool Identify(byte[] packet)
        {
            // Check NMEA start delimiter
            if (!Protocol.StartsWith(packet, "$PCEEE"))
            {
                return false;
            }

            // NMEA checksum
            if (!ValidateChecksum(packet))
            {
                Debug.WriteLine("NMEACEEEchogram data checksum failed.");
                return false;
            }

            return true;
        }

        public static bool ValidateChecksum(byte[] packet)
        {
            try
            {
                // The last two bytes are the checksum as hex text, e.g. "4F" gives 79; a non-hex
                // pair or a packet shorter than two bytes throws and ends as false.
                byte checksumReq = Convert.ToByte(
                    Encoding.ASCII.GetString(packet[^2..]), 16);
                byte checksum = 0;
                // The XOR starts after the first byte and stops before the last three bytes, the
                // two hex digits and the byte before them; payload bytes are included by position.
                for (int i = 1; i < packet.Length - 3; ++i)
                {
                    checksum ^= packet[i];
                }
                return checksum == checksumReq;
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Checking NMEACEEEchogram checksum failed [{packet}]: {e}");
            }
            return false;
        }

        public static EchogramHeader? Parse(byte[] packet, out byte[]? echogram)
        {
            echogram = null;
            try
            {
                // Field 0 is the sentence prefix, and fields 1 to 8 are the header values.
                string[] dataFields = new string[9];
                int fieldIdx = 0;
                int tmpIdx = 0;

                // Splitting stops at the ninth comma, so a byte 44 inside the binary payload is
                // not taken as a separator, and tmpIdx ends at the payload's first byte.
                for (int i = 0; i < packet.Length; ++i)
                {
                    if (packet[i] == 44) // 44 == ','
                    {
                        dataFields[fieldIdx] = Protocol.UnPack(packet[tmpIdx..i]);
                        ++fieldIdx;
                        tmpIdx = i + 1;
                        if (fieldIdx >= dataFields.Length)
                        {
                            break;
                        }
                    }
                }

                // Missing fields stay null and an empty channel field has no [0], so a short or
                // malformed header throws here and ends as null through the catch.
                EchogramHeader header = new();
                header.Channel = dataFields[1][0];
                header.PingNo = int.Parse(dataFields[2], System.Globalization.CultureInfo.InvariantCulture);
                header.StartOfScale_mm = int.Parse(dataFields[3], System.Globalization.CultureInfo.InvariantCulture);
                header.WidthOfScale_mm = int.Parse(dataFields[4], System.Globalization.CultureInfo.InvariantCulture);
                header.Depth_mm = int.Parse(dataFields[5], System.Globalization.CultureInfo.InvariantCulture);
                header.SoundVelocity_mm_s = int.Parse(dataFields[6], System.Globalization.CultureInfo.InvariantCulture);
                header.NumSamples = int.Parse(dataFields[7], System.Globalization.CultureInfo.InvariantCulture);
                header.NumSampleBytes = int.Parse(dataFields[8], System.Globalization.CultureInfo.InvariantCulture);
                // The payload runs up to the three trailing checksum bytes.
                echogram = packet[tmpIdx..^3];

                if (!DecodeEchogram(header, ref echogram))
                {
                    return null;
                }

                return header;
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Parsing NMEACEEEchogram failed [{packet}]: {e}");
            }
            return null;
        }

        public static bool DecodeEchogram(EchogramHeader header, ref byte[] echogram)
        {
            // Expected payload length in bytes, e.g. 500 samples of 2 bytes gives 1000; zero
            // samples or any length mismatch rejects the packet.
            int nSamples = header.NumSamples * header.NumSampleBytes;

            if (nSamples == 0 || echogram.Length != nSamples)
            {
                return false;
            }

            try
            {
                if (header.NumSampleBytes == 1)
                {
                    // SUPER HACK: Treat 8 bit sample as 7 bits by left shift once
                    for (int i = 0; i < nSamples; ++i)
                    {
                        // e.g. 0x45 becomes 0x8A, and 0x80 becomes 0x00 because the top bit falls
                        // off the byte.
                        byte v = echogram[i];
                        v <<= 1;
                        echogram[i] = v;
                    }
                }
                else if (header.NumSampleBytes == 2)
                {
                    // SUPER HACK: Treat 16 bit sample as 15 bits by left shift once
                    // Also need to convert 15 bits 2 bytes to 8 bits 1 byte
                    for (int i = 0; i < nSamples - 1; i += 2)
                    {
                        // Trace for bytes 0x20, 0x40: v1 becomes 0x40 and v2 0x80, v1 gains v2's
                        // top bit to 0x41, v2 becomes 0x00, _value is 0x4100 = 16640, and 255 *
                        // 16640 / 65535 rounds to 65.
                        byte v1 = echogram[i];
                        v1 <<= 1;
                        byte v2 = echogram[i + 1];
                        v2 <<= 1;
                        // Move MSB in v2 to LSB in v1 (15 bits to 16 bits)
                        v1 += (byte)(v2 >> 7);
                        v2 <<= 1;
                        // Convert 15 bits (called _value) to 8 bits (called echogram[i/2])
                        int _value = (v1 << 8) + v2;
                        // Writing to i/2 never overtakes the reads at i and i+1, so pairs are
                        // packed in place; afterwards only the first NumSamples bytes hold
                        // results, and the array keeps its length.
                        echogram[i / 2] = (byte)(Math.Round(255.0 * _value / 65535.0));
                    }

                    // The header now describes the one-byte samples left in the buffer.
                    header.NumSampleBytes = 1;
                }
                else
                {
                    // Caught below, so any other sample width ends as false after a debug message.
                    throw new NotSupportedException(
                        $"SYTAVEL NMEA echogram parsing for NumSampleBytes:{header.NumSampleBytes} is not implemented.");
                }

                return true;
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Decoding echogram failed: {e}");
            }

            return false;
        }
    }
}
