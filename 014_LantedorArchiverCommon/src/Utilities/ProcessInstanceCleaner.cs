/*
 * Finds other running copies of a named process, optionally narrowed by a command-line substring,
 * and dumps and/or kills every one except a given PID after a delay. DelayedCheckForDuplicate
 * waits, lists processes by name, reads each one's command line through the WMI query in
 * GetProcessCommandLineArguments, then applies the requested actions. All waits share one
 * cancellation source, so disposing the cleaner stops every check that is still waiting. Each
 * failed step (reading arguments, dumping, killing) is logged and the loop moves on.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Configuration;
using Lantedor.Configuration.Settings.Sections;
using Lantedor.Diagnostics.Dump;
using Lantedor.Diagnostics.Logging;
using JetBrains.Annotations;

// ReSharper disable once CheckNamespace
namespace Lantedor.Archiver.Common.Utilities
{
    public class ProcessInstanceCleaner : Disposable
    {
        /// <summary>
        /// Shared by every pending check; its token is what lets OnDispose end delays that have not
        /// finished yet.
        /// </summary>
        private CancellationTokenSource CancellationTokenSource { get; }

        private ILogger Logger { get; }

        public ProcessInstanceCleaner([NotNull] string friendlyName)
        {
            Logger = GlobalLogManager.CreateInstanceLogger(this, friendlyName);
            CancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Cancel has to come before Dispose, because calling Cancel on a disposed source throws;
        /// cancelling first makes each pending Task.Delay end so its check returns without
        /// scanning.
        /// </summary>
        protected override void OnDispose()
        {
            CancellationTokenSource.Cancel();
            Logger.Dispose();
            CancellationTokenSource.Dispose();
            base.OnDispose();
        }

        /// <summary>
        /// Check of a process with given name and optionally arguments "processName.exe myArgs" is running, excluding a given PID that we do not want to kill.
        /// </summary>
        public async void DelayedCheckForDuplicate([NotNull] string processName, string processArgumentsSubstring, int validProcessId, ProcessCleanerActions actions, TimeSpan delay)
        {
            CancellationToken token = CancellationTokenSource.Token;

            try
            {
                Logger.Info?.Trace($"Will be checking for duplicate of {processName} with arguments:{processArgumentsSubstring} in {delay.TotalSeconds} seconds. ValidProcessId:{validProcessId} Actions: {actions}");
                // A delay cut short by Dispose ends the check quietly here, before any process is
                // touched.
                try { await Task.Delay(delay, token); }
                catch (TaskCanceledException) { return; }

                Logger.Info?.Trace($"Checking for duplicate of {processName} with arguments:{processArgumentsSubstring}");

                // Every process with this name is visited; only validProcessId is spared, so
                // passing the caller's own PID keeps the caller alive.
                foreach (var process in Process.GetProcessesByName(processName))
                using (process)
                {
                    if (process.Id != validProcessId)
                    {
                        string args = null;

                        try
                        {
                            // If the process exits before the query runs, the lookup throws and
                            // args stays null; the process can then only match when no substring
                            // was asked for.
                            args = GetProcessCommandLineArguments(process.Id);
                        }
                        catch (Exception ex)
                        {
                            Logger.Warning?.Trace(ex, $"Failed to get command line arguments of {processName} with PID {process.Id}");
                        }

                        // Example: substring "-role a", another copy whose command line ends in
                        // "-ROLE A" matches because the comparison ignores case; with a null or
                        // empty substring every other same-named process matches.
                        if (string.IsNullOrEmpty(processArgumentsSubstring) || (args != null && args.IndexOf(processArgumentsSubstring, StringComparison.InvariantCultureIgnoreCase) >= 0))
                        {
                            Logger.Warning?.Trace($"Another identical instance of {processName} appears to be running. Taking actions: {actions} on PID {process.Id}");

                            // The dump is taken before any kill so it shows the duplicate still
                            // running; a failed dump is logged and does not stop the kill step.
                            if (actions.HasFlag(ProcessCleanerActions.Dump))
                            {
                                try
                                {
                                    string dumpPath = new MemoryDumpManager(GlobalConfigurationManager.GetConfigurationSection<ErrorHandlingSection>("GeneralSettings")).CreateManualDump(process, string.Empty);
                                    Logger.Error?.Trace($"A duplicate instance of {processName} has been found with PID {process.Id}. A memory dump was saved to {dumpPath}");
                                }
                                catch (Exception ex)
                                {
                                    Logger.Warning?.Trace(ex, $"Failed to create memory dump of {processName} with PID {process.Id}");
                                }
                            }

                            if (actions.HasFlag(ProcessCleanerActions.Kill))
                            {
                                try
                                {
                                    Logger.Error?.Trace($"A duplicate instance of {processName} has been found with PID {process.Id}. That process will be terminated.");
                                    process.Kill();
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error?.Trace(ex, $"Attempt to terminate process with PID {process.Id} failed");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warning?.Trace(ex, $"Unexpected error in {nameof(DelayedCheckForDuplicate)}");
            }
        }

        [CanBeNull]
        private static string GetProcessCommandLineArguments(int processId)
        {
            // Win32_Process.CommandLine holds the whole command line, executable included, so the
            // substring test runs on all of it; First throws when the query returns no row, and
            // the value may be null when it cannot be read.
            using (var searcher = new ManagementObjectSearcher($"SELECT CommandLine FROM Win32_Process WHERE ProcessId = {processId}"))
            {
                using (var results = searcher.Get())
                using (var result = results.Cast<ManagementObject>().First())
                {
                    return result["CommandLine"] as string;
                }
            }
        }

        /// <summary>
        /// Debug hook: it runs the check against this process's own name, spares its own PID, and
        /// dumps and kills every other matching copy at once.
        /// </summary>
        [DebugMethod]
        void ProcessCleaner_ManualCheck(string target, string arguments)
        {
            if (Process.GetCurrentProcess().ProcessName.IndexOf(target, StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                DelayedCheckForDuplicate(Process.GetCurrentProcess().ProcessName, arguments, Process.GetCurrentProcess().Id, ProcessCleanerActions.Dump | ProcessCleanerActions.Kill, TimeSpan.Zero);
            }
        }
    }
}
