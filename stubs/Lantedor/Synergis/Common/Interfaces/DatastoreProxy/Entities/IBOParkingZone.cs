// Stand-in for the directory client's entity contract (the framework assembly is not here): a parking zone.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOParkingZone : IBOEntity
    {

        bool AddCamera(Guid camera);

        bool RemoveCamera(Guid camera);
    }
}
