// Stand-in for the client application's log-on options (the host program is not here): the "Login" group of the
// workspace's options that the log-on panel reads and writes. Setting the current directory or user name puts it
// first in its history.
using System.Collections.Generic;

namespace Lantedor.Workspace.Options
{
    public class LoginOptions : OptionsExtension
    {
        private string m_currentDatastore;
        private string m_currentUsername;

        public override string InternalName => "Login";

        /// <summary>
        /// The directories logged on to, the last one first.
        /// </summary>
        public IList<string> DatastoreHistory { get; set; } = new List<string>();

        /// <summary>
        /// The users who logged on, the last one first.
        /// </summary>
        public IList<string> UsernameHistory { get; set; } = new List<string>();

        public WindowsCredentialsLogin UseWindowsCredentials { get; set; } = WindowsCredentialsLogin.Available;

        /// <summary>
        /// Whether the last log-on used the Windows user's credentials.
        /// </summary>
        public bool IsWindowsCredential { get; set; }

        /// <summary>
        /// Whether the user must log on to DefaultLogonDirectory.
        /// </summary>
        public bool RestrictConnectionParamsAccess { get; set; }

        public string DefaultLogonDirectory { get; set; } = string.Empty;

        public bool PreventConnectionToDifferentDirectories { get; set; }

        public bool SupportsPassiveAuthentication { get; set; }

        public string CurrentDatastore
        {
            get { return m_currentDatastore; }
            set
            {
                m_currentDatastore = value;
                PutFirst(DatastoreHistory, value);
            }
        }

        public string CurrentUsername
        {
            get { return m_currentUsername; }
            set
            {
                m_currentUsername = value;
                PutFirst(UsernameHistory, value);
            }
        }

        private static void PutFirst(IList<string> history, string value)
        {
            if (history == null || string.IsNullOrEmpty(value))
            {
                return;
            }
            history.Remove(value);
            history.Insert(0, value);
        }
    }
}
