// Stand-in for the directory client's entity contract (the framework assembly is not here): a route between two
// networks.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBORoute : IBOEntity
    {
        Guid EndPoint1 { get; }

        Guid EndPoint2 { get; }
    }
}
