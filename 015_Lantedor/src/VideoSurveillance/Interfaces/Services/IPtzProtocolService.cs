using System.Collections.Generic;
using Lantedor.Workspace;
using Lantedor.Workspace.Services;
using Lantedor.VideoSurveillance.Interfaces.Ptz;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{   /// <summary>
    ///  Interface for IPtzProtocolService
    /// </summary>
    public interface IPtzProtocolService : IService, IWorkspaceExtension
    {
        /// <summary>
        /// Gets the registered PTZ protocol builders
        /// </summary>
        IList<IPtzProtocolBuilder> GetBuilders();

        /// <summary>
        /// Builds command list
        /// </summary>
        string GetSupportedCommandsEx(int legacyId);
    }
}
