// Stand-in for the client shell's page contract (the host framework is not here): the events (each a record of fields)
// that a page lists.
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Epsilon.Common.Interfaces.Pages
{
    public interface IEventCollection : IList<FieldsCollection>
    {
    }
}
