// Stand-in for the WPF toolkit (not available here): facts of the running WPF application.
using System.Reflection;

namespace Lantedor.Windows.Controls
{
    public static class WpfApplication
    {
        /// <summary>
        /// The path of the program that runs.
        /// </summary>
        public static string ExecutablePath => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;
    }
}
