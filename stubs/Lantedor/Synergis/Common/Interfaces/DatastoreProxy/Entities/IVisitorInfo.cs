// Stand-in for the directory client's visitor record (the framework assembly is not here).
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IVisitorInfo
    {
        Guid Guid { get; }

        string Name { get; }
    }
}
