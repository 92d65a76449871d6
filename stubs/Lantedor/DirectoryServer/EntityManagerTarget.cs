// Stand-in for the directory client (the directory server is not rebuilt here): answers the entity manager's members
// from the in-process directory. Changes are made in the directory at once, so saving them (UpdateDS) has nothing
// left to send; it fails only when logged off. A rollback puts the entities being edited (BeginEdit) back as they
// were when their edit began or was last saved.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.DirectoryServer
{
    public sealed class EntityManagerTarget
    {
        readonly DirectoryClient m_client;

        public EntityManagerTarget(DirectoryClient client)
        {
            m_client = client;
        }

        public object SyncRoot { get; } = new object();

        public event EventHandler<EntityInvalidatedEventArgs> EntityInvalidated;

        internal void OnEntityInvalidated(DirectoryEntity entity, ValidFlags flags)
        {
            HasChanges = true;
            var update = new EventUpdateData(entity.Guid, DirectoryEntityTarget.ParseType(entity.Type), flags);
            EntityInvalidated?.Invoke(m_client.Proxy.EntityManager, new EntityInvalidatedEventArgs(new List<EventUpdateData> { update }));
        }

        public T GetEntity<T>(Guid entityGuid) where T : class
        {
            return m_client.GetEntity(m_client.Directory.Find(entityGuid)) as T;
        }

        public T GetEntity<T>(Guid entityGuid, bool fetchIfMissing) where T : class
        {
            return GetEntity<T>(entityGuid);
        }

        public T GetEntity<T>(Guid entityGuid, EntityType type, bool fetchIfMissing) where T : class
        {
            DirectoryEntity entity = m_client.Directory.Find(entityGuid);
            return entity != null && (type == EntityType.Unknown || type == EntityType.Undefined || DirectoryEntityTarget.ParseType(entity.Type) == type) ? m_client.GetEntity(entity) as T : null;
        }

        public T GetEntity<T>(int logicalId, EntityType type, bool fetchIfMissing) where T : class
        {
            return m_client.GetEntity(m_client.Directory.OfType(type.ToString()).FirstOrDefault(e => e.LogicalId == logicalId)) as T;
        }

        public T GetEntity<T>(int logicalId, bool fetchIfMissing) where T : class
        {
            return m_client.Directory.Entities.Where(e => e.LogicalId == logicalId).Select(e => m_client.GetEntity(e) as T).FirstOrDefault(e => e != null);
        }

        public bool EntityExist(Guid entityGuid, bool checkServer)
        {
            return m_client.Directory.Find(entityGuid) != null;
        }

        public IList<Guid> GetEntityList(EntityType type)
        {
            return m_client.Directory.OfType(type.ToString()).Select(e => e.Guid).ToList();
        }

        public T CreateEntity<T>(EntityType type) where T : class
        {
            if (!m_client.IsLoggedOn)
            {
                return null;
            }
            var entity = new DirectoryEntity(type.ToString(), Guid.NewGuid(), string.Empty);
            m_client.Directory.Document.Root.Add(entity.Element);
            m_client.Directory.Add(entity);
            HasChanges = true;
            EntityAdded?.Invoke(m_client.Proxy.EntityManager, new EntityAddedEventArgs(new List<EventInsertData> { new EventInsertData(entity.Guid, type, ValidFlags.All) }, true));
            return m_client.GetEntity(entity) as T;
        }

        public bool RemoveEntity(Guid entityGuid)
        {
            DirectoryEntity entity = m_client.Directory.Find(entityGuid);
            if (!m_client.IsLoggedOn || entity == null)
            {
                return false;
            }
            foreach (DirectoryEntity holder in m_client.Directory.Entities.Where(e => e.Members.Contains(entityGuid)).ToList())
            {
                ((DirectoryEntityTarget)MemberDispatchProxy.GetTarget(m_client.GetEntity(holder))).RemoveChild(entityGuid);
            }
            entity.Element.Remove();
            m_client.Forget(entityGuid);
            HasChanges = true;
            bool removed = m_client.Directory.Remove(entityGuid);
            EntityRemoved?.Invoke(m_client.Proxy.EntityManager, new EntityRemovedEventArgs(new List<EventInsertData> { new EventInsertData(entityGuid, DirectoryEntityTarget.ParseType(entity.Type), ValidFlags.All) }));
            return removed;
        }

        public IBOUser CurrentUser => m_client.GetEntity(m_client.CurrentUser) as IBOUser;

        public IBOSystemConfiguration SystemConfiguration => m_client.GetEntity(m_client.Directory.Find(Guids.SystemConfiguration)) as IBOSystemConfiguration;

        public WFEntityQueryResult ExecuteEntityQuery(EntityQueryBase query)
        {
            return query.Execute(m_client.Directory);
        }

        /// <summary>
        /// The entities below the given ones (through their members, all the way down), of the given types, the excluded
        /// ones and what is only below them left out.
        /// </summary>
        public IList<Guid> ExpandHierarchy(IList<Guid> entities, IList<Guid> excluded, EntityType[] types)
        {
            var result = new List<Guid>();
            var seen = new HashSet<Guid>(excluded);
            var pending = new Queue<Guid>(entities.Where(e => !excluded.Contains(e)));
            while (pending.Count > 0)
            {
                DirectoryEntity entity = m_client.Directory.Find(pending.Dequeue());
                if (entity == null)
                {
                    continue;
                }
                foreach (Guid member in entity.Members)
                {
                    if (seen.Add(member))
                    {
                        DirectoryEntity child = m_client.Directory.Find(member);
                        if (child != null && types.Contains(DirectoryEntityTarget.ParseType(child.Type)))
                        {
                            result.Add(member);
                        }
                        pending.Enqueue(member);
                    }
                }
            }
            return result;
        }

        public bool SafeUpdateDS()
        {
            if (!m_client.IsLoggedOn)
            {
                return false;
            }
            HasChanges = false;
            m_client.SaveEdits();
            return true;
        }

        /// <summary>
        /// Whether entities were created, removed or changed since the changes were last saved or dropped.
        /// </summary>
        public bool HasChanges { get; private set; }

        public bool SafeUpdateDS(out SystemError error)
        {
            error = null;
            return SafeUpdateDS();
        }

        /// <summary>
        /// Saves at once; a caller on a window's thread has its callback called through the window's dispatcher, once it
        /// has gone back to it (as when it waits in a dialog for the save to end).
        /// </summary>
        public IAsyncResult BeginUpdateDS(AsyncCallback callback, object state)
        {
            var context = System.Threading.SynchronizationContext.Current as System.Windows.Threading.DispatcherSynchronizationContext;
            if (context != null && callback != null)
            {
                AsyncCallback direct = callback;
                callback = asyncResult => context.Post(_ => direct(asyncResult), null);
            }
            var result = new AsyncResult<UpdateDSResult>(callback, state);
            SystemError error;
            bool success = SafeUpdateDS(out error);
            result.Complete(new UpdateDSResult(success, error), true);
            return result;
        }

        public UpdateDSResult EndUpdateDS(IAsyncResult asyncResult)
        {
            return (UpdateDSResult)((AsyncResult)asyncResult).EndInvoke();
        }

        int m_lastQueryId;

        public event EventHandler<EntityQueryCompletedEventArgs> EntityQueryCompleted;

        public event EventHandler<EntityAddedEventArgs> EntityAdded;

        public event EventHandler<EntityRemovedEventArgs> EntityRemoved;

        public T GetEntity<T>(Guid entityGuid, EntityType type, ValidFlags validFlags) where T : class
        {
            return GetEntity<T>(entityGuid, type, true);
        }

        /// <summary>
        /// Runs the query on a worker thread; the callback is called with the result when it is done. A caller on a
        /// window's thread has its callback called through the window's dispatcher, so that it has kept the result
        /// returned before the callback comes; waiting for the result does not need the dispatcher.
        /// </summary>
        public IAsyncResult BeginEntityQuery(EntityQueryBase query, AsyncCallback callback, object state)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            var context = System.Threading.SynchronizationContext.Current as System.Windows.Threading.DispatcherSynchronizationContext;
            if (context != null && callback != null)
            {
                AsyncCallback direct = callback;
                callback = asyncResult => context.Post(_ => direct(asyncResult), null);
            }
            var result = new AsyncResult<WFEntityQueryResult>(callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    result.Complete(ExecuteEntityQuery(query));
                }
                catch (Exception ex)
                {
                    result.Complete(ex);
                }
            });
            return result;
        }

        public IAsyncResult BeginEntityQuery(Lantedor.Sentinel.Common.Interfaces.IEntityQuery query, AsyncCallback callback, object state)
        {
            var entityQuery = query as EntityQueryBase;
            if (entityQuery == null)
            {
                throw new NotSupportedException("The in-process directory answers only the entity queries of the SDK.");
            }
            return BeginEntityQuery(entityQuery, callback, state);
        }

        /// <summary>
        /// Runs the query on a worker thread and reports the entities found with EntityQueryCompleted, under the id returned.
        /// </summary>
        public int BeginEntityQuery(EntityQueryBase query)
        {
            int id = System.Threading.Interlocked.Increment(ref m_lastQueryId);
            BeginEntityQuery(query, asyncResult =>
            {
                WFEntityQueryResult found = ((AsyncResult)asyncResult).Exception == null ? ((AsyncResult<WFEntityQueryResult>)asyncResult).Result : null;
                EntityQueryCompleted?.Invoke(m_client.Proxy.EntityManager, new EntityQueryCompletedEventArgs(id, found != null ? found.Results : new List<Guid>()));
            }, null);
            return id;
        }

        public WFEntityQueryResult EndEntityQuery(IAsyncResult asyncResult)
        {
            return ((AsyncResult<WFEntityQueryResult>)asyncResult).EndInvoke();
        }

        public bool EntityQuery(EntityQueryBase query, out List<Guid> results, out SystemError error, out int diagnostic)
        {
            diagnostic = 0;
            try
            {
                WFEntityQueryResult found = ExecuteEntityQuery(query);
                results = found.Results;
                diagnostic = found.ResultCount;
                error = null;
                return true;
            }
            catch (Exception ex)
            {
                results = new List<Guid>();
                error = new SystemError(ErrorType.None, Guid.Empty, ex.Message);
                return false;
            }
        }

        public void EntityQuery(EntityQueryBase query)
        {
            ExecuteEntityQuery(query);
        }

        /// <summary>
        /// Changes are made in the directory at once: there is nothing left to send, and saving fails only when logged off.
        /// </summary>
        public bool UpdateDS(out SystemError error)
        {
            return SafeUpdateDS(out error);
        }

        public bool UpdateDS()
        {
            return SafeUpdateDS();
        }

        /// <summary>
        /// Changes are made in the directory at once, so they cannot be dropped: false when there were changes since the
        /// last save (they stay), true when there was nothing to drop.
        /// </summary>
        public bool Rollback()
        {
            bool nothingToDrop = !HasChanges;
            HasChanges = false;
            // The entities being edited (BeginEdit) are put back as they were when their edit began or was last saved.
            return m_client.RollbackEdits() || nothingToDrop;
        }

        /// <summary>
        /// The directory's server: the server entity marked main="true", else the first server of the directory.
        /// </summary>
        public IBOServer MainServer
        {
            get
            {
                List<DirectoryEntity> servers = m_client.Directory.OfType(EntityType.Server.ToString()).ToList();
                DirectoryEntity main = servers.FirstOrDefault(server => string.Equals(server["main"], "true", StringComparison.OrdinalIgnoreCase)) ?? servers.FirstOrDefault();
                return m_client.GetEntity(main) as IBOServer;
            }
        }
    }
}
