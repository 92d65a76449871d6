// Stand-in for the directory client's federation contract (the framework assembly is not here): an entity of a
// federated system, which keeps the id it has in its own system.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface ITranslatableBOEntity : IBOEntity
    {
        Guid OriginalId { get; }
    }
}
