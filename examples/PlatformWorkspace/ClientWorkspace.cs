using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Workspace.Client
{
    /// <summary>
    /// The workspace of the client application.
    /// </summary>
    public class ClientWorkspace : Workspace
    {
        /// <summary>
        /// Gets the application type.
        /// </summary>
        public override ApplicationType ApplicationType => ApplicationType.SecurityDesk;

        /// <summary>
        /// Gets the name under which the application connects to the directory.
        /// </summary>
        public override string ApplicationName => "Security Desk";
    }
}
