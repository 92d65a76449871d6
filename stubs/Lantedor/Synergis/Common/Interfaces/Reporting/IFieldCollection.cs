// Stand-in for the SDK's report field list (the framework assembly is not here): the ordered fields of a report or a
// search, found by name.
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    public interface IFieldCollection : IList<IField>
    {
        IField this[string name] { get; }

        bool Contains(string name);
    }
}
