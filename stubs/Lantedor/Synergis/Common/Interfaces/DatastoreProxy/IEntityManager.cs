// Stand-in for the directory client's entity cache (the framework assembly is not here): the entities of the datastore proxy,
// answered from the in-process directory (see DatastoreProxy).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface IEntityManager
    {
        T GetEntity<T>(Guid entityGuid) where T : class, IBOEntity;

        bool EntityExist(Guid entityGuid, bool checkServer);

        T CreateEntity<T>(EntityType type) where T : class, IBOEntity;

        bool RemoveEntity(Guid entityGuid);

        IBOUser CurrentUser { get; }

        IBOSystemConfiguration SystemConfiguration { get; }


        /// <summary>
        /// Starts a query; the result is read with EndEntityQuery.
        /// </summary>
        IAsyncResult BeginEntityQuery(EntityQueryBase query, AsyncCallback callback, object state);

        /// <summary>
        /// Starts a query whose found guids EntityQueryCompleted reports under the id returned.
        /// </summary>
        int BeginEntityQuery(EntityQueryBase query);

        WFEntityQueryResult EndEntityQuery(IAsyncResult asyncResult);

        WFEntityQueryResult ExecuteEntityQuery(EntityQueryBase query);

        event EventHandler<EntityQueryCompletedEventArgs> EntityQueryCompleted;

        event EventHandler<EntityAddedEventArgs> EntityAdded;

        event EventHandler<EntityRemovedEventArgs> EntityRemoved;

        event EventHandler<EntityInvalidatedEventArgs> EntityInvalidated;

        /// <summary>
        /// The guids of the entities of a type that the proxy holds.
        /// </summary>
        IList<Guid> GetEntityList(EntityType type);

        /// <summary>
        /// The lock that guards the entities of the proxy.
        /// </summary>
        object SyncRoot { get; }

        /// <summary>
        /// Runs a query and gives the entities found and how many match (all of them, before paging; the only result
        /// of a CountOnly query); false with the error when it fails.
        /// </summary>
        bool EntityQuery(EntityQueryBase query, out List<Guid> results, out SystemError error, out int diagnostic);

        /// <summary>
        /// Runs a query and loads the entities found into the proxy.
        /// </summary>
        void EntityQuery(EntityQueryBase query);

        /// <summary>
        /// Sends the changes made to the entities to the directory; false with the error when the directory refuses them.
        /// </summary>
        bool UpdateDS(out SystemError error);

        /// <summary>
        /// Drops the changes made to the entities since the last update; false when they could not be dropped.
        /// </summary>
        bool Rollback();

        /// <summary>
        /// Whether entities were changed since the last update.
        /// </summary>
        bool HasChanges { get; }

        /// <summary>The entities below the given ones, of the given types (the excluded ones and what is below them left out).</summary>
        IList<Guid> ExpandHierarchy(IList<Guid> entities, IList<Guid> excluded, EntityType[] types);

        /// <summary>Saves the changes made to the entities; the result is read with EndUpdateDS.</summary>
        IAsyncResult BeginUpdateDS(AsyncCallback callback, object state);

        UpdateDSResult EndUpdateDS(IAsyncResult asyncResult);

        /// <summary>Saves the changes made to the entities; false when nothing could be saved.</summary>
        bool SafeUpdateDS();

        bool SafeUpdateDS(out SystemError error);

        T GetEntity<T>(Guid entityGuid, bool fetchIfMissing) where T : class, IBOEntity;

        T GetEntity<T>(Guid entityGuid, EntityType type, bool fetchIfMissing) where T : class, IBOEntity;

        /// <summary>The entity of a type with this logical id, or null.</summary>
        T GetEntity<T>(int logicalId, EntityType type, bool fetchIfMissing) where T : class, IBOEntity;

        /// <summary>The entity with this logical id, or null.</summary>
        T GetEntity<T>(int logicalId, bool fetchIfMissing) where T : class, IBOEntity;

        /// <summary>The entity of a type, fetched with the given properties, or null.</summary>
        T GetEntity<T>(Guid entityGuid, EntityType type, ValidFlags validFlags) where T : class, IBOEntity;

        /// <summary>
        /// Starts a query given by its contract; the result is read with EndEntityQuery.
        /// </summary>
        IAsyncResult BeginEntityQuery(Lantedor.Sentinel.Common.Interfaces.IEntityQuery query, AsyncCallback callback, object state);

        /// <summary>
        /// Sends the changes made to the entities to the directory; false when the directory refuses them.
        /// </summary>
        bool UpdateDS();

        /// <summary>
        /// The main server of the system (the directory's server), or null.
        /// </summary>
        IBOServer MainServer { get; }
    }
}
