// Stand-in for the directory client's entity contract (the framework assembly is not here): an intrusion area, which can have a map and holds other entities.
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOIntrusionArea : IBOSupportMaps
    {
        Lantedor.Synergis.Common.Enumerations.ArmingState ArmingState { get; }

        Lantedor.Synergis.Common.Enumerations.AlarmState AlarmState { get; }

        System.Collections.Generic.IList<Guid> Cameras { get; set; }
    }
}
