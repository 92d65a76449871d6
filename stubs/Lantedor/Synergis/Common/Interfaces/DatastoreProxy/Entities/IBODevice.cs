// Stand-in for the directory client's entity contract (the framework assembly is not here): a device (input, output, reader) of a unit.
using System;
using Lantedor.Synergis.Common.Enumerations;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBODevice : IBOEntity
    {
        DeviceType DeviceType { get; }

        bool IsInput { get; }

        Lantedor.Synergis.Common.Enumerations.InputState InputState { get; }

        Lantedor.Synergis.Common.Enumerations.OutputState OutputState { get; }

        /// <summary>
        /// Triggers an output with one of its behaviors.
        /// </summary>
        void TriggerOutput(System.Guid outputBehavior);

        bool AddChild(Guid child);

        bool RemoveChild(Guid child);

        /// <summary>
        /// The interface module the device belongs to, or Guid.Empty.
        /// </summary>
        Guid InterfaceModule { get; }

        /// <summary>
        /// The unit the device physically belongs to.
        /// </summary>
        Guid PhysicalParent { get; }
    }
}
