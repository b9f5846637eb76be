/*
 * Builds readable names for the serial ports found on the machine, taking COM port names and
 * serial numbers out of device strings with regular expressions. GetAllPortDisplayNames walks the
 * device list. For devices whose bus description holds a particular marker string, it combines the
 * extracted serial number and COM name; other devices show only the COM name. When no COM name can
 * be found, the device's friendly name is used unchanged.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Text.RegularExpressions;

namespace GALLAREN.Communication
{
    public static class SerialHelpers
    {
        public static string? ExtractPortName(string portName)
        {
            // NOTE Known bugs not handling cases with CLxxx containing numbers like COM
            Regex rg = new Regex(@"(com)(\d+)", RegexOptions.IgnoreCase);
            Match match = rg.Match(portName);
            if (match.Success)
            {
                // Group 0 is the whole match, so only the first COM name is used; e.g. "USB Serial
                // (com12)" gives "COM12".
                return match.Groups[0].Value.ToUpper();
            }

            return null;
        }

        public static bool IsPortName(string portName)
        {
            // Anchored at the start but not the end, so "COM3" and "com3x" match while "USB
            // (COM3)" does not.
            Regex rg = new Regex(@"^(com)(\d+)", RegexOptions.IgnoreCase);
            return rg.IsMatch(portName);
        }

        public static string? ExtractSerialNumber(string portName)
        {
            // Case-sensitive, and the returned match keeps the "CL" prefix, e.g. "x CL12AB y"
            // gives "CL12AB"; \w+ also takes digits and underscores.
            Regex rg = new Regex(@"(CL)(\w+)");
            Match match = rg.Match(portName);
            if (match.Success)
            {
                return match.Groups[0].Value;
            }

            return null;
        }

        public static List<string> GetAllPortDisplayNames(bool longName = true)
        {
            List<string> displayPortNames = new();
            foreach (Win32DeviceMgmt.DeviceInfo device in Win32DeviceMgmt.GetAllCOMPorts())
            {
                string displayName = device.friendly_name;
                if (device.bus_description.Contains("SYTAVEL-LINE"))
                {
                    string? portName = ExtractPortName(device.friendly_name);
                    // A missing serial number still gives a combined name, shown as UNKNOWN; only
                    // a missing COM name keeps the friendly name.
                    string? serialNumber = ExtractSerialNumber(device.bus_description) ?? "UNKNOWN";
                    if (portName != null)
                    {
                        if (longName)
                        {
                            // e.g. serial CL12 on COM5 gives the marker text followed by "CL12
                            // (COM5)" here, and just "CL12 (COM5)" in the short form.
                            displayName = $"SYTAVEL-LINE {serialNumber} ({portName})";
                        }
                        else
                        {
                            displayName = serialNumber + " (" + portName + ")";
                        }
                    }
                }
                else
                {
                    string? portName = ExtractPortName(device.friendly_name);
                    if (portName != null)
                    {
                        displayName = portName;
                    }
                }

                displayPortNames.Add(displayName);
            }

            return displayPortNames;
        }
    }
}
