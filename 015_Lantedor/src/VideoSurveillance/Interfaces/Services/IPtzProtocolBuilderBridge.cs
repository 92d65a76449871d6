namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Interface for ptz protocol builder bridge. A ptz protocol builder must implement this interface to be accessible through C++ implementation
    /// </summary>
    public interface IPtzProtocolBuilderBridge
    {
        /// <summary>
        /// Builds command list
        /// </summary>
        string GetSupportedCommandsEx(int legacyId);
    }
}
