// Stand-in for the maker's firmware loader program, a Windows program that this machine lacks.
// The Info page starts it with the port name; it writes one line naming that port to its
// standard output and appends it to a log file beside it, then exits.
using System;
using System.IO;

namespace FirmwareLoader
{
    static class Program
    {
        static int Main(string[] args)
        {
            string line = $"{DateTime.Now:s} firmware loader started on port {(args.Length > 0 ? args[0] : "(none)")}";
            Console.WriteLine(line);
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "firmware-loader.log"), line + Environment.NewLine);
            return 0;
        }
    }
}
