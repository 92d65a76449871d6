// Stand-in for the platform's plug-in installer (the installer is not here): one installed plug-in.
namespace Lantedor.Platform.Common.Core.PluginInstaller
{
    public class PluginInstallationEntry
    {
        public PluginInstallationEntry(string name, string clientModule, bool enabled)
        {
            Name = name;
            ClientModule = clientModule;
            Enabled = enabled;
        }

        public string Name { get; }

        /// <summary>
        /// The path of the assembly the client loads, or null when the plug-in has none.
        /// </summary>
        public string ClientModule { get; }

        public bool Enabled { get; }
    }
}
