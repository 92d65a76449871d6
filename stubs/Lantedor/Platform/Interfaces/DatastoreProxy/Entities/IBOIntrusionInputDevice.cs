// Stand-in for the platform's entity contract (the framework assembly is not here): an input of an intrusion panel,
// with its alarm and bypass states.
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Interfaces.DatastoreProxy.Entities
{
    public interface IBOIntrusionInputDevice : IBODevice
    {
        InputAlarmState AlarmState { get; }

        BypassedState BypassedState { get; }
    }
}
