// Stand-in for the reporting framework's field list (the framework assembly is not here): the ordered fields of a report,
// found by name.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    public class FieldCollection : Collection<IField>, IFieldCollection
    {
        public IField this[string name] => this.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.Ordinal));

        public bool Contains(string name)
        {
            return this[name] != null;
        }
    }
}
