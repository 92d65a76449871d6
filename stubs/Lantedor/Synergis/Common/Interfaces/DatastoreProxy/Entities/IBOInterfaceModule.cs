// Stand-in for the directory client's interface module entity (the framework assembly is not here): an access control
// interface board, its devices and the modules chained to it.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOInterfaceModule : IBOEntity
    {
        List<Guid> Devices { get; }

        List<Guid> ChildInterfaceModules { get; }
    }
}
