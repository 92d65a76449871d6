// Stand-in for the event monitoring of the client shell (the host framework is not here): a received event with its fields.
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Sentinel.Common.Interfaces.Services
{
    public class EventBox
    {
        public EventBox(FieldsCollection fields)
        {
            Fields = fields;
        }

        public FieldsCollection Fields { get; }
    }
}
