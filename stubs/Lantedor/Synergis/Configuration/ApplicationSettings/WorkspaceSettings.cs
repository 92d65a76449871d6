// Stand-in for the framework's application settings (the framework assembly is not here): how the workspace of a
// client behaves (<ApplicationSettings><Workspace .../></ApplicationSettings> in the program's configuration file).
using Lantedor.Configuration;

namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    [ConfigurationClass(DefaultName = "Workspace")]
    public class WorkspaceSettings
    {
        /// <summary>
        /// Whether the workspace may open a monitor on each screen.
        /// </summary>
        [ConfigurationProperty(DefaultValue = true)]
        public bool SupportsMultipleScreen { get; set; }

        /// <summary>
        /// How long the proxy may take to log off when the application exits, in milliseconds.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 5000)]
        public int ShutdownTimeout { get; set; }

        /// <summary>
        /// How many tasks (pages) all the monitors may hold together.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 50)]
        public int MaxTaskCount { get; set; }
    }
}
