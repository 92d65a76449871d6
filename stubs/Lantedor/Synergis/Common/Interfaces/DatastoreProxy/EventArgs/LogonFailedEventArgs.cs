// Stand-in for the directory client's event data (the framework assembly is not here): a log-on to the directory failed.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class LogonFailedEventArgs : System.EventArgs
    {
        public LogonFailedEventArgs(LogonResult code, bool isLicenseValid)
        {
            Code = code;
            IsLicenseValid = isLicenseValid;
        }

        public LogonResult Code { get; }

        /// <summary>
        /// Whether the directory's licence was found valid.
        /// </summary>
        public bool IsLicenseValid { get; }
    }
}
