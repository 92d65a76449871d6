/*
 * Tests MapObjectBuilderService against a faked directory. The map entity reads MapObjects from
 * m_saved on every call, and the entity manager keeps the EntityInvalidated handler the service
 * registers, so a test can raise the event itself. Save turns MOMacro objects into their stored
 * form. Service registers the built-in provider and any extra providers in the shared services,
 * then initializes the service. Query runs one BeginQuery/EndQuery pair to completion. The tests
 * cover area filtering, provider selection and failure, and the added, removed and changed sets
 * reported after an invalidation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Logic;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Workspace.Services;
using Xunit;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
using SavedMapObject = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IMapObject;

namespace Lantedor.Tests.PlatformMaps
{
    public class MapObjectBuilderServiceTests
    {
        /// <summary>
        /// The type id written into stored elements so they are read back as macros, taken from
        /// MOMacro's MapObjectAttribute.
        /// </summary>
        static readonly Guid MacroType = typeof(MOMacro).GetCustomAttribute<MapObjectAttribute>().TypeId;

        readonly Guid m_mapId = Guid.NewGuid();
        /// <summary>
        /// The fake returns a copy on each MapObjects read, so edits made here show up only on the
        /// next read.
        /// </summary>
        readonly List<SavedMapObject> m_saved = new List<SavedMapObject>();
        readonly ServiceCollection m_services = new ServiceCollection();
        /// <summary>
        /// Filled through add_EntityInvalidated when the service subscribes;
        /// MapChange_TellsTheObjectsAddedRemovedAndChanged invokes it directly.
        /// </summary>
        EventHandler<EntityInvalidatedEventArgs> m_entityInvalidated;
        readonly IWorkspace m_workspace;

        public MapObjectBuilderServiceTests()
        {
            IBOMap map = Fake<IBOMap>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["get_EntityGuid"] = args => m_mapId,
                ["get_MapObjects"] = args => m_saved.ToList(),
            });
            var entities = Fake<IEntityManager>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["GetEntity"] = args => (Guid)args[0] == m_mapId ? map : null,
                ["add_EntityInvalidated"] = args =>
                {
                    m_entityInvalidated += (EventHandler<EntityInvalidatedEventArgs>)args[0];
                    return null;
                },
            });
            var proxy = Fake<IDatastoreProxy>.Of(new Dictionary<string, Func<object[], object>> { ["get_EntityManager"] = args => entities });
            m_workspace = Fake<IWorkspace>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["get_Services"] = args => m_services,
                ["get_Proxy"] = args => proxy,
            });
        }

        /// <summary>
        /// Saves a macro map object on the map, as the directory holds it.
        /// </summary>
        Guid Save(double latitude, double longitude, string context = "<A />")
        {
            // The returned Guid is the macro's own and becomes the element's guid attribute; Link
            // is only filled with a random value.
            var macro = new MOMacro { Link = Guid.NewGuid(), Latitude = latitude, Longitude = longitude, ExecutionContext = context };
            var element = new XElement("mapObject", new XAttribute("guid", macro.Guid), new XAttribute("type", MacroType), macro.Serialize(m_mapId));
            m_saved.Add(new DirectoryMapObject(m_mapId, element));
            return macro.Guid;
        }

        MapObjectBuilderService Service(params IMapObjectProvider[] providers)
        {
            var provider = new MapObjectProvider();
            provider.Initialize(m_workspace);
            m_services.Add(provider);
            foreach (IMapObjectProvider other in providers)
            {
                m_services.Add(other);
            }
            var service = new MapObjectBuilderService();
            service.Initialize(m_workspace);
            return service;
        }

        static IList<IMapObject> Query(IMapObjectBuilderService service, MapObjectBuilderContext context, object state = null)
        {
            // No callback is passed. The wait is capped at ten seconds, and EndQuery is then
            // called either way.
            IAsyncResult ar = service.BeginQuery(context, null, state);
            ar.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10));
            // The state given to BeginQuery must come back unchanged as AsyncState.
            Assert.Same(state, ar.AsyncState);
            return service.EndQuery(ar);
        }

        /// <summary>
        /// Every fake has priority 0. The tests rely on a non-global provider being left out of a
        /// query that names no providers.
        /// </summary>
        static IMapObjectProvider Provider(Guid id, bool isGlobal, Func<IList<IMapObject>> query)
        {
            return Fake<IMapObjectProvider>.Of(new Dictionary<string, Func<object[], object>>
            {
                ["get_UniqueId"] = args => id,
                ["get_IsGlobal"] = args => isGlobal,
                ["get_Priority"] = args => 0,
                ["Query"] = args => query(),
            });
        }

        [Fact]
        public void Query_ReturnsTheSavedObjectsOfTheMapInTheAreaShown()
        {
            Guid inside = Save(45.5, -73.57);
            Save(46.8, -71.2);
            var area = new LatLngRectangle(45.6, -73.7, 45.4, -73.5);

            // Only the first saved object lies inside latitudes 45.4 to 45.6 and longitudes -73.7
            // to -73.5. The map id is also passed as the async state.
            IList<IMapObject> items = Query(Service(), new MapObjectBuilderContext(m_mapId, area, null, null, null, false), m_mapId);

            var macro = Assert.IsType<MOMacro>(Assert.Single(items));
            Assert.Equal(inside, macro.Guid);
            Assert.Equal(m_mapId, macro.Map);
            Assert.Equal("<A />", macro.ExecutionContext);
            // A map id the entity manager does not know yields no objects.
            Assert.Empty(Query(Service(), new MapObjectBuilderContext(Guid.NewGuid(), area, null, null, null, false)));
        }

        [Fact]
        public void Query_AsksTheNamedProvidersOnly_AndSkipsAProviderThatFails()
        {
            Save(45.5, -73.57);
            Guid specific = Guid.NewGuid();
            var extra = new MOMacro { Link = Guid.NewGuid() };
            IMapObjectBuilderService service = Service(
                Provider(specific, false, () => new List<IMapObject> { extra }),
                Provider(Guid.NewGuid(), true, () => { throw new InvalidOperationException("broken"); }));

            IList<IMapObject> all = Query(service, new MapObjectBuilderContext(m_mapId, default(LatLngRectangle), null, null, null, false));
            IList<IMapObject> named = Query(service, new MapObjectBuilderContext(m_mapId, default(LatLngRectangle), null, null, new List<Guid> { specific }, false));

            // all holds only the stored macro: the non-global provider is not asked, and the
            // throwing global provider adds nothing without failing the query. Naming specific
            // returns only that provider's object.
            Assert.IsType<MOMacro>(Assert.Single(all));
            Assert.NotSame(extra, all[0]);
            Assert.Same(extra, Assert.Single(named));
        }

        [Fact]
        public void MapChange_TellsTheObjectsAddedRemovedAndChanged()
        {
            Guid kept = Save(45.5, -73.57);
            Guid changed = Save(45.6, -73.6);
            Guid removed = Save(45.7, -73.7);
            var service = Service();
            // before holds the instances the service now tracks, and the change report below
            // refers back to them.
            IList<IMapObject> before = Query(service, new MapObjectBuilderContext(m_mapId, default(LatLngRectangle), null, null, null, false));
            InvalidatedEventArgs told = null;
            service.Invalidated += (s, e) => told = e;

            // This mimics the directory after an edit: one object is dropped, another is replaced
            // under the same guid with a new context and position, and a third is added.
            m_saved.RemoveAll(o => o.Guid == removed || o.Guid == changed);
            Guid added = Save(45.8, -73.8);
            var update = new MOMacro { Link = Guid.NewGuid(), Latitude = 45.65, Longitude = -73.6, ExecutionContext = "<B />" };
            update.SetInitialParameters(changed, m_mapId);
            m_saved.Add(new DirectoryMapObject(m_mapId, new XElement("mapObject", new XAttribute("guid", changed), new XAttribute("type", MacroType), update.Serialize(m_mapId))));
            // An invalidation of the map's properties makes the service read MapObjects again and
            // compare them with what it holds.
            m_entityInvalidated(null, new EntityInvalidatedEventArgs(new List<EventUpdateData> { new EventUpdateData(m_mapId, EntityType.Map, ValidFlags.Properties) }));

            Assert.NotNull(told);
            Assert.True(told.IsImpacted(m_mapId));
            Assert.Equal(added, Assert.Single(told.AddedItems).Guid);
            // Removed and changed entries are the same instances returned by the earlier query,
            // and the changed one is updated in place with the new context and latitude.
            Assert.Same(before.Single(i => i.Guid == removed), Assert.Single(told.RemovedItems));
            var refreshed = (MOMacro)Assert.Single(told.InvalidatedItems);
            Assert.Same(before.Single(i => i.Guid == changed), refreshed);
            Assert.Equal("<B />", refreshed.ExecutionContext);
            Assert.Equal(45.65, refreshed.Latitude);
            // The object that did not change appears in none of the three sets.
            Assert.DoesNotContain(told.AddedItems.Concat(told.RemovedItems).Concat(told.InvalidatedItems), i => i.Guid == kept);
        }
    }
}
