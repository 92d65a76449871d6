// Stand-in for the platform's plug-in installer (the installer is not here): the plug-ins installed on this machine,
// which their installer registers under HKLM\SOFTWARE\Lantedor\Plugins\<name> (values ClientModule: the path of the
// client module's assembly, Enabled: 1 or 0).
using System.Collections.Generic;
using Microsoft.Win32;

namespace Lantedor.Platform.Common.Core.PluginInstaller
{
    public static class PluginInstaller
    {
        const string PluginsKey = @"SOFTWARE\Lantedor\Plugins";

        public static IList<PluginInstallationEntry> GetAllPluginInstallationEntries()
        {
            var entries = new List<PluginInstallationEntry>();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PluginsKey))
            {
                if (key != null)
                {
                    foreach (string name in key.GetSubKeyNames())
                    {
                        using (RegistryKey plugin = key.OpenSubKey(name))
                        {
                            entries.Add(new PluginInstallationEntry(name, plugin.GetValue("ClientModule") as string, System.Convert.ToInt32(plugin.GetValue("Enabled") ?? 1) != 0));
                        }
                    }
                }
            }
            return entries;
        }
    }
}
