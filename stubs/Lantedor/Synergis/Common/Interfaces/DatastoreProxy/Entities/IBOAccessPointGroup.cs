// Stand-in for the directory client's entity contract (the framework assembly is not here): an access point group (door side, area side).
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOAccessPointGroup : IBOEntity
    {

        bool AddCamera(Guid camera);

        bool RemoveCamera(Guid camera);

        IList<Guid> Cameras { get; }
    }
}
