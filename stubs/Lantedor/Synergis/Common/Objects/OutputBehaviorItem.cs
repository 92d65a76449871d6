// Stand-in for the framework's business objects (the framework assembly is not here): an output behavior (a way to
// trigger an output, such as a pulse) offered on a map item.
using System;

namespace Lantedor.Synergis.Common.Objects
{
    public class OutputBehaviorItem
    {
        public Guid OutputBehaviorId { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
