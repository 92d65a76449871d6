using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;


namespace Lantedor.VideoSurveillance.Interfaces.Ptz
{
    /// <summary>
    /// Interface for ptz protocol builder bridge. A ptz protocol builder must implement this interface to be accessible through C++ implementation
    /// </summary>
    public interface IPtzProtocolBuilder
    {

        /// <summary>
        /// Builds camera ptz capabilities
        /// </summary>
        /// <returns>List of SupportedProtocol</returns>
        List<SupportedProtocol> GetSupportedPtzProtocols();

        /// <summary>
        /// Get ptz specific dialog
        /// </summary>
        /// <param name="workspace">The current workspace</param>
        /// <param name="nLegacyId">The legacy id of the PTZ camera</param>
        /// <param name="capabilityProductCode">Represent the ptz capability of the device associated with the legacy id.</param>
        IPtzSpecificDialog GetSpecificDlg(IWorkspace workspace, int nLegacyId, int capabilityProductCode);

        /// <summary>
        /// Get serialized ptz capabilities object
        /// </summary>
        string GetPtzCapabilities(int nLegacyId);
    }
}
