// Stand-in for the directory client's entity contract (the framework assembly is not here): a device that stands for a physical device of another unit.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface ITranslatableBODevice : IBODevice
    {
        Guid PhysicalParent { get; }
    }
}
