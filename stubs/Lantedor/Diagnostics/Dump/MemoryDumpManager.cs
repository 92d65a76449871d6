// Stand-in for the framework's memory dump manager (not available here): no minidump can be taken here,
// so a dump is a text file in the configured dump folder with the process's facts and the exception.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Lantedor.Configuration.Settings.Sections;

namespace Lantedor.Diagnostics.Dump
{
    public class MemoryDumpManager
    {
        readonly ErrorHandlingSection m_settings;

        public MemoryDumpManager(ErrorHandlingSection settings)
        {
            m_settings = settings;
        }

        public void CreateDump(Process process, Exception exception)
        {
            Directory.CreateDirectory(m_settings.DumpFolder);
            string path = Path.Combine(m_settings.DumpFolder, string.Format(CultureInfo.InvariantCulture, "{0}_{1}_{2:yyyyMMdd_HHmmss}.dmp.txt",
                process.ProcessName, process.Id, DateTime.Now));
            File.WriteAllText(path, string.Format(CultureInfo.InvariantCulture, "Process {0} ({1}), working set {2} bytes, {3} threads{4}{5}",
                process.ProcessName, process.Id, process.WorkingSet64, process.Threads.Count, Environment.NewLine, exception));
        }

        /// <summary>
        /// Takes a dump of a process on request (not on a crash) and returns the dump's path.
        /// </summary>
        public string CreateManualDump(Process process, string reason)
        {
            Directory.CreateDirectory(m_settings.DumpFolder);
            string path = Path.Combine(m_settings.DumpFolder, string.Format(CultureInfo.InvariantCulture, "{0}_{1}_{2:yyyyMMdd_HHmmss}_manual.dmp.txt",
                process.ProcessName, process.Id, DateTime.Now));
            File.WriteAllText(path, string.Format(CultureInfo.InvariantCulture, "Process {0} ({1}), working set {2} bytes, {3} threads{4}{5}",
                process.ProcessName, process.Id, process.WorkingSet64, process.Threads.Count, Environment.NewLine, reason));
            return path;
        }
    }
}
