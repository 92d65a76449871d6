// Stand-in for the directory client's entity contract (the framework assembly is not here): a door, which can have a map and holds other entities.
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBODoor : IBOSupportMaps
    {

        /// <summary>Gets the access points of the door's entry and exit sides.</summary>
        void FetchDoorSides(out IBOAccessPoint entrySide, out IBOAccessPoint exitSide);
    }
}
