/*
 * Decides once, when the type is first used, whether a registry flag sets IsRunningInGvpSandbox,
 * and exposes that result to the runner. InitializeBridge names the log domain and creates the
 * logger and the dump manager. It then hooks unhandled exceptions, loads the bridge type by
 * reflection and calls its static Load with the domain id, parent process id and write pipe
 * handle.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;
using Lantedor.Configuration;
using Lantedor.Diagnostics.Dump;
using Lantedor.Configuration.Settings.Sections;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.Core;
using Lantedor.Diagnostics.Performance;
using Lantedor.Diagnostics;

namespace Lantedor.ServiceModel.Host
{
    public class EntryPoint32
    {
        static string s_serviceDomainId;
        static ILogger s_logger;
        static MemoryDumpManager s_memoryDumpManager;

        public const string WritePipeHandleEnvironmentKey = "LANTEDOR_SERVICEMODEL_WRITE_PIPE";

        public static bool IsRunningInGvpSandbox { get; }

        static EntryPoint32()
        {
            // Any error while opening or reading the key counts as not present, so a registry
            // failure cannot break type initialization.
            Func<RegistryView, bool> isSandboxRegistryValuePresentInView = view =>
            {
                try
                {
                    using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                    using (var subKey = baseKey.OpenSubKey(@"Software\Lantedor"))
                    {
                        object v = subKey?.GetValue("IsVideoPlayer");
                        // Only a value that converts to 1 counts: a DWORD 1 or the string "1"
                        // gives true, while 0 or a non-numeric string (caught below) gives false.
                        return v != null && Convert.ToInt32(v) == 1;
                    }
                }
                catch
                {
                    return false;
                }
            };

            // The 32-bit view is read only when the default view lacks the flag, which covers a
            // key written for 32-bit processes.
            IsRunningInGvpSandbox = isSandboxRegistryValuePresentInView(RegistryView.Default) ||
                                    isSandboxRegistryValuePresentInView(RegistryView.Registry32);
        }

        public static void InitializeBridge(string serviceDomainId, int parentProcessId, IntPtr parentWriteHandle)
        {
            var currentProcessName = Process.GetCurrentProcess().ProcessName;
            if (string.Equals("LantedorAccessManager", currentProcessName, StringComparison.OrdinalIgnoreCase))
            {
                AppContext.SetSwitch("TestSwitch.LocalAppContext.DisableCaching", true);
                AppContext.SetSwitch("Switch.System.Net.DontEnableSchUseStrongCrypto", true);
            }

            Logger.AppDomainName = serviceDomainId;
            s_serviceDomainId = serviceDomainId;

            s_logger = GlobalLogManager.GetClassLogger(typeof(Program));
            s_memoryDumpManager = new MemoryDumpManager(GlobalConfigurationManager.GetConfigurationSection<ErrorHandlingSection>("GeneralSettings"));

            // Registered only after s_logger and s_memoryDumpManager are assigned, because the
            // handler uses both.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            var remoteServiceDomainBridgeType = Assembly.Load("Lantedor.ServiceModel.Publishing").GetType("Lantedor.ServiceModel.Publishing.Core.Bridges.RemoteServiceDomainBridge");
            var args = new object[] { serviceDomainId, parentProcessId, parentWriteHandle };
            // A null target with the Static and NonPublic flags calls Load as a static method even
            // if it is not public, and args must follow its parameter order.
            remoteServiceDomainBridgeType.InvokeMember("Load", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, null, args);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                s_logger.TraceFatal(ex, "UnhandledException ServiceDomain '{0}'.", s_serviceDomainId);
            }
            else
            {
                s_logger.TraceFatal("UnhandledException ServiceDomain '{0}': [No Exception]", s_serviceDomainId);
            }
            // A dump is written in both branches, and ex is null when the thrown object is not an
            // Exception.
            s_memoryDumpManager.CreateDump(Process.GetCurrentProcess(), ex);
        }

    }
}
