// Stand-in for the SDK's event catalogue (the framework assembly is not here): an event type (and sub type) the system
// raises, with the colour it is shown in by default.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Events
{
    public class EventDefinition
    {
        public EventDefinition(EventType type, int subType, string defaultColor)
        {
            Type = type;
            SubType = subType;
            DefaultColor = defaultColor;
        }

        public EventType Type { get; }

        public int SubType { get; }

        public string DefaultColor { get; }
    }
}
