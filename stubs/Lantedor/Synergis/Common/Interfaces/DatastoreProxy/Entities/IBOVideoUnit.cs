// Stand-in for the directory client's entity contract (the framework assembly is not here): a video unit and the cameras it encodes.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOVideoUnit : IBOEntity
    {
        IList<Guid> Cameras { get; }

        /// <summary>
        /// The devices (encoders, inputs, outputs) of the unit.
        /// </summary>
        List<Guid> Devices { get; }
    }
}
