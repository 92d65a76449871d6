// Stand-in for the client workspace's licensing service (the host framework is not here; the workspace hands it in
// through its services): asks the maker's web service for the system's maintenance agreement.
using System;
using Lantedor.Sentinel.Common.Interfaces.License;

namespace Lantedor.Synergis.Common.Interfaces.License
{
    public interface ILicensingService
    {
        IAsyncResult BeginGetSystemSma(ITLicenseInfo license, AsyncCallback callback, object state);

        /// <summary>
        /// The agreement found, or null when the web service has none for the system.
        /// </summary>
        SmaInformation EndGetSystemSma(IAsyncResult asyncResult);
    }
}
