// Stand-in for the client's shell service contract (the host framework is not here; the workspace hands the service
// in): starts the other client applications.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IShellService
    {
        bool StartApplication(ApplicationType applicationType, string arguments);

        /// <summary>
        /// Closes this application and starts it again, with the same arguments.
        /// </summary>
        void RestartApplication();

        bool StartApplication(string installLocation, ApplicationType applicationType, string directory, string arguments, Lantedor.Synergis.Common.Config.Define.Product.StreamingVersion version);
    }
}
