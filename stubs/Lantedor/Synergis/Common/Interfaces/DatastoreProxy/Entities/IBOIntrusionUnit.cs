// Stand-in for the directory client's entities (the framework assembly is not here): an intrusion detection unit.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOIntrusionUnit : IBOEntity
    {
        /// <summary>
        /// The intrusion areas of the unit.
        /// </summary>
        List<Guid> IntrusionAreas { get; }

        /// <summary>
        /// The inputs and outputs of the unit.
        /// </summary>
        List<Guid> Devices { get; }
    }
}
