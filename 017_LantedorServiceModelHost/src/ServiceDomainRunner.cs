using Lantedor.Diagnostics;
using System;
using System.Diagnostics;
using System.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.Core;
using Lantedor.Diagnostics.Performance;

namespace Lantedor.ServiceModel.Host
{
    public class ServiceDomainRunner
    {
        /// <summary>
        /// Takes 2 arguments, or 3 when running in the sandbox.
        ///  args[0] Service Domain id
        ///  args[1] Parent process id
        ///  args[2] Pipe id (server side pipe) given as a decimal string, sandbox only
        /// </summary>
        public static int Run(string[] args)
        {
            const int normalAppExpectedArgsCount = 2; //  Service domain id, Parent process id
            const int sandboxAppExpectedArgsCount = normalAppExpectedArgsCount + 1; // Service domain id, Parent process id, Pipe id (from command line)
            bool isRunningInGvpSandbox = EntryPoint32.IsRunningInGvpSandbox;
            var expectedArgsCount = normalAppExpectedArgsCount;
            Func<string> writePipeHandleSelector;
            if (isRunningInGvpSandbox)
            {
                expectedArgsCount = sandboxAppExpectedArgsCount;
                writePipeHandleSelector = () => args[2];
            }
            else
            {
                writePipeHandleSelector = 
                    () => Environment.GetEnvironmentVariable(EntryPoint32.WritePipeHandleEnvironmentKey);
            }

            if (args.Length != expectedArgsCount)
            {
                return -1 ;
            }

            bool isSpawned = true;
            try
            {
                string writePipeId = writePipeHandleSelector();
                if (string.IsNullOrWhiteSpace(writePipeId) || !uint.TryParse(writePipeId, out uint parsedWriteHandle))
                    throw new ArgumentException(EntryPoint32.WritePipeHandleEnvironmentKey + " environment variable is not set");

                string serviceDomainId = args[0].Trim(new []{'"'});
                var parentProcessId = int.Parse(args[1]);
                IntPtr writeHandle = (IntPtr)(long)parsedWriteHandle;

                Logger.AppDomainName = serviceDomainId;
                StartupDiagnostics.ReportStep(StartupDiagnostics.ProcStart);

                Process parent = Process.GetProcessById(parentProcessId);
                isSpawned = parent.Id != Process.GetCurrentProcess().Id;

                ProcessWellnessMonitor.EnsureInitialized(serviceDomainId);
                EntryPoint32.InitializeBridge(serviceDomainId, parentProcessId, writeHandle);
                if (isSpawned)
                {
                    //Wait forever, die with your parent
                    parent.WaitForExit();
                    // Mono returns from WaitForExit at once for a process that is not its child: poll until the parent has exited.
                    while (!parent.HasExited)
                    {
                        Thread.Sleep(200);
                    }

                    //Normal path
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                GlobalLogManager.GetClassLogger(typeof(Program)).TraceError(ex.ToString());
                if (!isSpawned)
                {
                    throw;
                }

                return -1;
            }

            return 0;
        }
    }
}
