// Stand-in for the SDK's event metadata (the framework assembly is not here): how an event type (and sub type) is shown.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Config
{
    public class EventMetadata
    {
        public EventMetadata()
        {
        }

        public EventMetadata(int type)
            : this(type, 0)
        {
        }

        public EventMetadata(EventType type, int subType)
            : this((int)type, subType)
        {
        }

        public EventMetadata(int type, int subType)
        {
            Type = type;
            SubType = subType;
        }

        public int Type { get; set; }

        public int SubType { get; set; }

        /// <summary>
        /// The colour, as #AARRGGBB; null or empty for none.
        /// </summary>
        public string Color { get; set; }
    }
}
