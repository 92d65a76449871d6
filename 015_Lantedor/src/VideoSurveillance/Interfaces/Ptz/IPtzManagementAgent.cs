using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.VideoSurveillance.Interfaces.Ptz
{
    /// <summary>
    /// Enum for ptz management command status
    /// </summary>
    public enum PtzManagementCommandStatus
    {
        /// <summary>
        /// Successful execution of PTZ action
        /// </summary>
        Successful,

        /// <summary>
        /// Unsuccessful
        /// </summary>
        Unsuccessful,

        /// <summary>
        /// User not found
        /// </summary>
        UserNotFound,

        /// <summary>
        /// User does not have privilege
        /// </summary>
        UserDoesNotHavePrivilege,

        /// <summary>
        /// Camera not found in cache
        /// </summary>
        CameraNotFound,

        /// <summary>
        /// The camera associated with LegacyHardwareId can not be reached
        /// </summary>
        CameraOffline,

        /// <summary>
        /// A non overridable lock is set on the Camera entity associated with the PTZ action
        /// </summary>
        NonOverridableExplicitLock,

        /// <summary>
        /// There is a non overridable limit against the privilege associated ptz action.
        /// </summary>
        NonOverridableImplicitLock,
        
        /// <summary>
        /// Proxy entity in offline and entity not found in cache
        /// </summary>
        ProxyOfflineAndEntityNotInCache,
    }

    /// <summary>
    /// Interface for ptz mangement agent. Provides methods to check various privileges against ptz user commands
    /// </summary>
    public interface IPtzManagementAgent
    {
        /// <summary>
        /// Validates the privileges of the user or role against the ptz command
        /// </summary>
        /// <param name="command">IPtzCommand command</param>
        /// <returns>The status of the validation</returns>
        PtzManagementCommandStatus ValidatePtzCommand(IPtzCommand command);
    }
}
