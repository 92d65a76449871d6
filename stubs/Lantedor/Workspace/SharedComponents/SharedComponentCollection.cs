// Stand-in for the framework (the framework assembly is not here): the shared components of a monitor, looked up by
// their kind.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lantedor.Workspace.SharedComponents
{
    public class SharedComponentCollection : Collection<ISharedComponent>
    {
        /// <summary>
        /// The components of the given kind, in the order they were added.
        /// </summary>
        public IList<ISharedComponent> this[Guid type]
        {
            get { return this.Where(component => component.Type == type).ToList(); }
        }
    }
}
