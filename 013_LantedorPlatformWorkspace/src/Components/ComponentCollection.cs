#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Workspace.Components;

#endregion

namespace Lantedor.Platform.Workspace.Components
{
    /// <summary>
    /// Holds the components that the modules add to the workspace, by their kind.
    /// </summary>
    public class ComponentCollection : IComponentCollection
    {
        readonly Dictionary<Guid, List<object>> m_components = new Dictionary<Guid, List<object>>();

        /// <summary>
        /// Gets the components of a kind, in the order they were added.
        /// </summary>
        /// <param name="kind">The kind of components.</param>
        public IList<object> this[Guid kind]
        {
            get
            {
                lock (m_components)
                {
                    List<object> components;
                    return m_components.TryGetValue(kind, out components) ? components.ToList() : new List<object>();
                }
            }
        }

        /// <summary>
        /// Gets the components of a kind that are of the specified type.
        /// </summary>
        /// <param name="kind">The kind of components.</param>
        public IEnumerable<T> Get<T>(Guid kind)
        {
            return this[kind].OfType<T>();
        }

        /// <summary>
        /// Adds a component of a kind.
        /// </summary>
        /// <param name="kind">The kind of the component.</param>
        /// <param name="component">The component.</param>
        public void Add(Guid kind, object component)
        {
            lock (m_components)
            {
                List<object> components;
                if (!m_components.TryGetValue(kind, out components))
                {
                    components = new List<object>();
                    m_components.Add(kind, components);
                }
                components.Add(component);
            }
        }
    }
}
