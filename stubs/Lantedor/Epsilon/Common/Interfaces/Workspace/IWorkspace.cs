// Stand-in for the client workspace's contract (the host framework is not here): the workspace of a security client,
// adding the directory proxy to the host's workspace.
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Epsilon.Common.Interfaces.Workspace
{
    public interface IWorkspace : Lantedor.Workspace.IWorkspace
    {
        IDatastoreProxy Proxy { get; }

        new Lantedor.Epsilon.Common.Interfaces.Commands.ICommandManager CommandManager { get; }

        event System.EventHandler<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOnEventArgs> Connected;

        event System.EventHandler<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOffEventArgs> Disconnected;

        Lantedor.Epsilon.Common.Interfaces.Privileges.IPrivilegesManager Privileges { get; }

        Lantedor.Synergis.Common.Enumerations.ApplicationType ApplicationType { get; }
    }
}
