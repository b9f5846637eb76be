// Stand-in for the Windows device-manager query that lists serial ports, which this machine
// lacks. It lists the serial ports offered here under Windows-style names: the entries named
// COM<n> in the current folder (links to /dev/tty* devices or pseudo-terminals), which Mono's
// SerialPort opens as paths.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace GALLAREN.Communication
{
    public static class Win32DeviceMgmt
    {
        public struct DeviceInfo
        {
            public string friendly_name;
            public string bus_description;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);

        public static List<DeviceInfo> GetAllCOMPorts()
        {
            List<DeviceInfo> devices = new();
            foreach (string path in Directory.GetFileSystemEntries(Directory.GetCurrentDirectory(), "COM*").OrderBy(p => p))
            {
                string name = Path.GetFileName(path);
                if (!Regex.IsMatch(name, @"^COM\d+$"))
                    continue;

                byte[] buffer = new byte[4096];
                int length = readlink(path, buffer, buffer.Length);
                string target = length > 0 ? Encoding.UTF8.GetString(buffer, 0, length) : path;
                devices.Add(new DeviceInfo { friendly_name = $"{target} ({name})", bus_description = target });
            }
            return devices;
        }
    }
}
