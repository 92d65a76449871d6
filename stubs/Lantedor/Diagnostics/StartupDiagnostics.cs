// Stand-in for the framework's startup diagnostics (not available here): logs each startup step the process reaches.
using Lantedor.Diagnostics.Logging;

namespace Lantedor.Diagnostics
{
    public static class StartupDiagnostics
    {
        public const string ProcStart = "ProcStart";

        public static void ReportStep(string step)
        {
            GlobalLogManager.GetClassLogger(typeof(StartupDiagnostics)).TraceInformation("Startup step {0}", step);
        }
    }
}
