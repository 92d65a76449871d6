/*
 * Base for components that supply map objects to a workspace. Initialize stores the workspace and
 * its datastore proxy, then calls SubscribeProxy and then the parameterless Initialize hook, so
 * subclass hooks can already use Proxy. Disposing calls UnsubscribeProxy. Subclasses implement
 * Query and may override Build and the list form of Invalidate; the single-update form forwards to
 * the list form. Subclasses call OnInvalidated to raise Invalidated.
 */
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Maps.Logic
{
    public abstract class MapObjectProviderBase : IMapObjectProvider, IWorkspaceExtension, IDisposable
    {
        /// <summary>
        /// One list is shared by every provider, so anything added to it shows up in every caller's
        /// results.
        /// </summary>
        protected static readonly List<IMapObject> EmptyList = new List<IMapObject>();
        IWorkspace m_workspace;
        IDatastoreProxy m_proxy;

        public abstract Guid UniqueId { get; }
        public abstract IList<IMapObject> Query(MapObjectBuilderContext context);

        public virtual bool IsGlobal { get { return true; } }
        public virtual int Priority { get { return 0; } }

        public IDatastoreProxy Proxy
        {
            get { return m_proxy; }
        }

        public IWorkspace Workspace
        {
            get { return m_workspace; }
        }

        // events
        public event EventHandler<QueryCompletedEventArgs> QueryCompleted;
        public event EventHandler<InvalidatedEventArgs> Invalidated;

        // methods
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");

            // The cast throws InvalidCastException when the workspace does not also implement the
            // IWorkspace interface aliased in this file.
            m_workspace = (IWorkspace)workspace;
            m_proxy = m_workspace.Proxy;

            SubscribeProxy();

            Initialize();
        }

        public virtual IList<IMapObject> Build(System.Guid mapId, Synergis.Common.Interfaces.Fields.FieldsCollection fields)
        {
            // The default returns null rather than EmptyList, so callers must handle null.
            return null;
        }

        public void Invalidate(MapUpdate update)
        {
            Invalidate(new List<MapUpdate>() { update });
        }

        public virtual void Invalidate(IList<MapUpdate> updates)
        {
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void SubscribeProxy()
        {
        }

        protected virtual void UnsubscribeProxy()
        {
        }

        protected void OnInvalidated(InvalidatedEventArgs e)
        {
            if (Invalidated != null)
            {
                Invalidated(this, e);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only explicit disposal unsubscribes. The finalizer passes false so that the proxy,
            // which may already be finalized, is not touched.
            if (disposing)
            {
                UnsubscribeProxy();
            }
        }

        ~MapObjectProviderBase()
        {
            Dispose(false);
        }
    }
}
