// Stand-in for the workspace host's component contract (the host framework is not here): the components (plug-in
// objects) the modules add to the workspace, by their kind (a guid of Components).
using System;
using System.Collections.Generic;

namespace Lantedor.Workspace.Components
{
    public interface IComponentCollection
    {
        /// <summary>
        /// The components of a kind, in the order they were added; empty when there is none.
        /// </summary>
        IList<object> this[Guid kind] { get; }

        /// <summary>
        /// The components of a kind that are <typeparamref name="T"/>.
        /// </summary>
        IEnumerable<T> Get<T>(Guid kind);

        void Add(Guid kind, object component);
    }
}
