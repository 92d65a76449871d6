// Stand-in for the client workspace's command contract (the host framework is not here): what the commands target: a
// monitor (by logical id; local when it is one of this workspace's), a tile of it and an entity.
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Epsilon.Common.Interfaces.Commands
{
    public interface ICommandManagerContext
    {
        int Entity { get; set; }

        EntityType EntityType { get; set; }

        bool IsLocal { get; set; }

        int Monitor { get; set; }

        int ScratchPad { get; set; }

        /// <summary>
        /// The tile (1 to 64), 0 for none.
        /// </summary>
        int Tile { get; set; }

        IDatastoreProxy Proxy { get; }

        Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; }

        event EventHandler EntityChanged;

        event EventHandler EntityTypeChanged;

        event EventHandler IsLocalChanged;

        event EventHandler MonitorChanged;

        /// <summary>
        /// Targets the active monitor of this workspace, its selected tile and that tile's entity.
        /// </summary>
        void UpdateContext();
    }
}
