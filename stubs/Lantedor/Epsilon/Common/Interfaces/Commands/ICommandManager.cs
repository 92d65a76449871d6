// Stand-in for the client workspace's command contract (the host framework is not here): the command manager of a
// security client, which sends commands to the monitor of another workstation when the context targets one.
using System;

namespace Lantedor.Epsilon.Common.Interfaces.Commands
{
    public interface ICommandManager : Lantedor.Workspace.Commands.ICommandManager
    {
        /// <summary>
        /// The monitor, tile and entity the commands target.
        /// </summary>
        ICommandManagerContext Context { get; }

        /// <summary>
        /// Executes a command here, or sends it to the targeted monitor when that one is remote.
        /// </summary>
        void DispatchCommand(Guid commandId, object param);

        void AddCommandHandler(Lantedor.Platform.Interfaces.Commands.ICommandManagerHandler handler);

        void RemoveCommandHandler(Lantedor.Platform.Interfaces.Commands.ICommandManagerHandler handler);
    }
}
