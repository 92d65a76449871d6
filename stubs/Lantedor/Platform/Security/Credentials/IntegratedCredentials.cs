// Stand-in for the platform's log-on credentials (the framework assembly is not here): the Windows user of this
// process.
using System;
using System.Security.Principal;

namespace Lantedor.Platform.Security.Credentials
{
    public sealed class IntegratedCredentials : ILoginCredential
    {
        /// <summary>
        /// The Windows account name of this process (the environment's user name where there is no Windows identity).
        /// </summary>
        public string TryGetUsername()
        {
            try
            {
                return WindowsIdentity.GetCurrent().Name;
            }
            catch (Exception)
            {
                return Environment.UserName;
            }
        }
    }
}
