// Stand-in for the workspace host's log-on options (the host framework is not here): whether the log-on may use the
// Windows user's credentials.
namespace Lantedor.Workspace.Options
{
    public enum WindowsCredentialsLogin
    {
        Disabled,
        Available,
        AvailableAndForced
    }
}
