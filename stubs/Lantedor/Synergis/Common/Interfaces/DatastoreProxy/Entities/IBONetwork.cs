// Stand-in for the directory client's entity contract (the framework assembly is not here): a network.
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBONetwork : IBOEntity
    {

        bool AddServer(Guid server);

        bool RemoveServer(Guid server);

        bool AddSubNetwork(Guid network);

        bool RemoveSubNetwork(Guid network);

        System.Collections.Generic.IList<Guid> Servers { get; }
    }
}
