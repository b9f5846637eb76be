/*
 * Unit conversions, rounding, gain scaling, baud-rate code mapping and version parsing. The metric
 * and temperature conversions finish through Rounding, so callers can snap the result to a step,
 * round it to a number of decimal places, or both.
 */
using System;
using GALLAREN.Communication;

using static GALLAREN.Communication.Protocol;

namespace GALLAREN.Utils
{
    static class DataHelper
    {

        /// <summary>
        /// Precision snaps the value to the nearest multiple first, then decimalPlaces rounds away
        /// from zero; the defaults leave the value unchanged. Example: 3.37 with precision 0.25
        /// gives Round(13.48) = 13, so 3.25, and one decimal place then gives 3.3.
        /// </summary>
        public static double Rounding(double value, double precision = 0, int decimalPlaces = -1)
        {
            double _precision = Math.Max(precision, 0);
            int _decimalPlaces = decimalPlaces;

            if (_precision > 0)
            {
                // This Math.Round uses the default to-even midpoint rule, unlike the
                // away-from-zero rule in the decimal-place step.
                value = Math.Round(value * (1 / _precision)) * _precision;
            }

            if (_decimalPlaces >= 0)
            {
                value = Math.Round(value, _decimalPlaces, MidpointRounding.AwayFromZero);
            }

            return value;
        }

        public static double Metres_To_Feet(double metres, double precision = 0, int decimalPlaces = -1)
        {
            double feet = (metres * 3.28084);
            return Rounding(feet, precision, decimalPlaces); ;
        }

        public static double Feet_To_Metres(double feet)
        {
            return feet != 0 ? feet / 3.28084 : 0;
        }

        public static int Feet_To_Millimetres(double feet)
        {
            // The cast truncates toward zero, so 1 ft (304.8 mm) becomes 304.
            return (int)(Feet_To_Metres(feet) * 1e3);
        }



        public static double Kelvin_To_Celcius(double kelvin, double precision = 0, int decimalPlaces = -1)
        {
            double celcius = kelvin - 273.15;
            return Rounding(celcius, precision, decimalPlaces);
        }

        public static double Kelvin_To_Fahrenheit(double kelvin, double precision = 0, int decimalPlaces = -1)
        {
            double fahrenheit = (1.8 * (kelvin - 273.15)) + 32;
            return Rounding(fahrenheit, precision, decimalPlaces);
        }

        /// <summary>
        /// Maps a 0 to 100 gain onto 30 to 100 as round(gain * 0.7 + 30), then clamps the result.
        /// For example 50 gives 65, and 0 gives 30.
        /// </summary>
        public static int GainShift(double gain)
        {
            double shift = gain == 0 ? 30 : Math.Round(((gain * 70) / 100) + 30);
            shift = Math.Min(100, shift);
            shift = Math.Max(30, shift);
            return (int)shift;
        }

        public static int GainReverseShift(double gain)
        {
            // Inverse of GainShift: 65 gives round(35 * 100 / 70) = 50, and anything at or below
            // 30 gives 0.
            double shift = gain <= 30 ? 0 : Math.Round((gain - 30) * 100 / 70);
            shift = Math.Min(100, shift);
            shift = Math.Max(0, shift);

            return (int)shift;
        }




        public static int Code_To_BaudRate(int code)
        {
            switch((BaudRateCode)code) {
                case BaudRateCode.BAUD_4800:
                    return 4800;

                case BaudRateCode.BAUD_9600:
                    return 9600;

                case BaudRateCode.BAUD_19200: 
                    return 19200;

                case BaudRateCode.BAUD_38400:
                    return 38400;

                case BaudRateCode.BAUD_57600:
                    return 57600;

                case BaudRateCode.BAUD_115200:
                    return 115200;

                default:
                    // Codes not listed here map to 0.
                    return 0;
            }
        }

        /// <summary>
        /// The literal codes 0 to 5 invert Code_To_BaudRate only if BaudRateCode numbers the six
        /// rates in this order. Unlisted rates give -1.
        /// </summary>
        public static int BaudRate_To_Code(int baudRate)
        {
            switch (baudRate) {
                case 4800:
                    return 0;

                case 9600:
                    return 1;

                case 19200:
                    return 2;

                case 38400:
                    return 3;

                case 57600:
                    return 4;

                case 115200:
                    return 5;

                default:
                    return -1;
            }
        }

        public static string Activation_To_Text(ActivationCode code)
        {
            switch (code)
            {
                case ActivationCode.DUAL:
                    return "Dual Frequency";
                case ActivationCode.HF_ONLY:
                    return "High Frequency Only";
                case ActivationCode.LF_ONLY:
                    return "Low Frequency Only";
                default:
                    return "UNKNOWN";
            }
        }

        /// <summary>
        /// Returns null, after writing the exception to debug output, when the string cannot be
        /// parsed as a Version.
        /// </summary>
        public static Version? ToVerson(string version)
        {
            Version? v = null;
            try
            {
                v = new Version(version);
            }
            catch(Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
            }
            return v;
        }

        public static int? CompareVersion(Version version, string toVersion)
        {
            Version? v = ToVerson(toVersion);
            // Null when toVersion does not parse; otherwise CompareTo's sign. An omitted component
            // counts as lower, so "3.1" compares below "3.1.0".
            return v != null ? version.CompareTo(v) : null;

        }

        public static int? CompareVersion(string version, string toVersion)
        {
            Version? v = ToVerson(version);
            Version? v2 = ToVerson(toVersion);
            return (v2 != null && v != null) ? v.CompareTo(v2) : null;
        }
    }
}
