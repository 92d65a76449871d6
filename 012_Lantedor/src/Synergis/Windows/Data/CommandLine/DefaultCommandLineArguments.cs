using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Synergis.Windows.Data.CommandLine
{
    /// <summary>
    /// The command line of the platform applications: the directory to connect to and how, the application mode and the
    /// tasks to open.
    /// </summary>
    public class DefaultCommandLineArguments : Lantedor.Windows.Data.CommandLine.DefaultCommandLineArguments
    {
        /// <summary>
        /// Gets or sets the tasks to open, as a comma-separated list of task (or command) guids.
        /// </summary>
        public string OpenTasks { get; set; }

        /// <summary>
        /// Gets or sets the application mode, by name (see <see cref="ApplicationMode"/>).
        /// </summary>
        public string AppMode { get; set; }

        /// <summary>
        /// Gets the application mode that <see cref="AppMode"/> names (Normal when it names none).
        /// </summary>
        public ApplicationMode Mode
        {
            get
            {
                ApplicationMode mode;
                return Enum.TryParse(AppMode, true, out mode) ? mode : ApplicationMode.Normal;
            }
        }

        /// <summary>
        /// Gets or sets whether the log-on starts by itself.
        /// </summary>
        public bool? AutoConnect { get; set; }

        /// <summary>
        /// Gets or sets the directory to connect to.
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the user's password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the name of the supervisor who approves the log-on.
        /// </summary>
        public string SupervisorName { get; set; }

        /// <summary>
        /// Gets or sets whether the Windows user logs on.
        /// </summary>
        public bool? UseWindowsAuthentication { get; set; }

        /// <summary>
        /// Creates the directory connection the arguments describe.
        /// </summary>
        public IDirectoryConnection CreateDirectoryConnection()
        {
            return new DirectoryConnection(Directory, Username, Password, SupervisorName, UseWindowsAuthentication ?? false, AutoConnect ?? false);
        }
    }
}
