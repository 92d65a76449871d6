// Stand-in for the platform's event monitoring (the framework assembly is not here): the entities whose events a
// monitor keeps: an event passes when its source entity is one of them.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Fields;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Monitoring.Filter
{
    public sealed class EntityMonitorFilter : IDisposable
    {
        readonly HashSet<Guid> m_entities = new HashSet<Guid>();

        public IWorkspace Workspace { get; private set; }

        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        public void AddRange(IEnumerable<Guid> entities)
        {
            lock (m_entities)
            {
                m_entities.UnionWith(entities);
            }
        }

        public void Clear()
        {
            lock (m_entities)
            {
                m_entities.Clear();
            }
        }

        /// <summary>
        /// True when the event's source entity is monitored.
        /// </summary>
        public bool IsValid(FieldsCollection fields)
        {
            if (fields == null)
            {
                return false;
            }
            lock (m_entities)
            {
                return m_entities.Contains(fields.GetValueOrDefault<Guid>("SourceEntityGuid"));
            }
        }

        public void Dispose()
        {
            Clear();
            Workspace = null;
        }
    }
}
