// Stand-in for the directory client's entity contract (the framework assembly is not here): an entity with cameras attached.
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOSupportCameraPtzCommands : IBOEntity
    {
        List<ICameraPtzCommand> AttachedCameras { get; set; }
    }
}
