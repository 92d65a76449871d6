/*
 * Builds tile contents from field collections and checks which kind of content each set of fields
 * yields. The builder service comes from the tiles module's loaders, registered into a mocked
 * workspace. Entities live in one dictionary: Add registers a mock under its guid, and the mocked
 * entity manager reads it back through Find, so a guid that was never added resolves to null.
 * Fields turns name and value pairs into a FieldsCollection, and EntityGuids reads the entity
 * guids of a built group's contents in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.DatastoreProxy.CustomEvents;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Contents.Extensions;
using Lantedor.Synergis.Windows.Data.Modules.Loaders;
using Lantedor.Workspace.Services;
using Moq;
using Xunit;

namespace Lantedor.Tests.SynergisTiles
{
    /// <summary>
    /// The tile content builder service of a workspace whose directory holds the entities the tests add; the
    /// workspace and its directory proxy are what the host hands the tiles module.
    /// </summary>
    public class ContentBuilderTests
    {
        /// <summary>
        /// The entity manager mock looks this dictionary up on each call, so entities added after
        /// construction are still found.
        /// </summary>
        private readonly Dictionary<Guid, IBOEntity> m_entities = new Dictionary<Guid, IBOEntity>();

        private readonly ITileContentBuilderService m_service;

        public ContentBuilderTests()
        {
            var entityManager = new Mock<IEntityManager>();
            // Each typed GetEntity goes to Find with the same type, which returns null when the
            // stored entity isn't of that type.
            entityManager.Setup(m => m.GetEntity<IBOEntity>(It.IsAny<Guid>())).Returns((Guid guid) => Find<IBOEntity>(guid));
            entityManager.Setup(m => m.GetEntity<IBOAccessPoint>(It.IsAny<Guid>())).Returns((Guid guid) => Find<IBOAccessPoint>(guid));
            entityManager.Setup(m => m.GetEntity<IBOTilePlugin>(It.IsAny<Guid>())).Returns((Guid guid) => Find<IBOTilePlugin>(guid));
            entityManager.Setup(m => m.GetEntity<IBOCustomEntity>(It.IsAny<Guid>())).Returns((Guid guid) => Find<IBOCustomEntity>(guid));
            var proxy = new Mock<IDatastoreProxy>();
            proxy.SetupGet(p => p.EntityManager).Returns(entityManager.Object);

            var services = new ServiceCollection();
            var workspace = new Mock<IWorkspace>();
            workspace.SetupGet(w => w.Proxy).Returns(proxy.Object);
            workspace.SetupGet(w => w.Services).Returns(services);

            // The loaders of the tiles module hand its content builder extension and its builder service to the workspace.
            new ContentBuildersLoader(workspace.Object).Load(new List<Type> { typeof(DefaultContentBuilderExtension) });
            new SharedComponentsLoader(workspace.Object).Load(new List<Type> { typeof(TileContentBuilderService) });
            // The service is read from the collection only after both loaders have filled it.
            m_service = services.Get<ITileContentBuilderService>();
        }

        [Fact]
        public void Incident_GetsTheEntitiesItReferences_AndNoContentWithoutThem()
        {
            Guid camera = Add<IBOEntity>(EntityType.Camera).EntityGuid;
            Guid door = Add<IBOEntity>(EntityType.Door).EntityGuid;
            Guid incident = Guid.NewGuid();

            // The incident key wins over the keys of the later branches.
            var content = m_service.Build(Fields("IncidentGuid", incident, "GuidReference", camera + ";" + door, "SourceEntityGuid", camera));

            Assert.IsType<IncidentContent>(content);
            Assert.Equal(incident, content.UniqueId);
            // The semicolon-separated GuidReference list gives one entity content per reference,
            // in list order.
            Assert.Equal(new[] { camera, door }, EntityGuids(content));
            // When no reference resolves to a known entity, the builder returns null even though
            // the incident key is present.
            Assert.Null(m_service.Build(Fields("IncidentGuid", incident, "GuidReference", Guid.NewGuid().ToString())));
        }

        [Fact]
        public void Activity_ShowsItsImpactedEntity()
        {
            Guid camera = Add<IBOEntity>(EntityType.Camera).EntityGuid;

            // ActivityType 3 with a known impacted entity gives an activity trail showing that
            // entity.
            var content = m_service.Build(Fields("ActivityType", 3, "ImpactedEntityId", camera));

            Assert.IsType<ActivityTrailContent>(content);
            Assert.Equal(new[] { camera }, EntityGuids(content));
            // Without ImpactedEntityId the activity gives no content.
            Assert.Null(m_service.Build(Fields("ActivityType", 3)));
        }

        [Fact]
        public void AccessPoint_IsShownThroughItsElevatorGroup_BeforeAnyOtherKey()
        {
            Guid group = Add<IBOEntity>(EntityType.AccessPointGroup).EntityGuid;
            // The access point's Elevator names the group; lonely's Elevator is never set up, so
            // the loose Moq mock returns Guid.Empty.
            Guid accessPoint = Add<IBOAccessPoint>(EntityType.AccessPoint, m => m.SetupGet(a => a.Elevator).Returns(group)).EntityGuid;
            Guid lonely = Add<IBOAccessPoint>(EntityType.AccessPoint).EntityGuid;
            Guid camera = Add<IBOEntity>(EntityType.Camera).EntityGuid;

            // SourceEntityGuid is also present, yet the access point key decides the content.
            var content = m_service.Build(Fields("AccessPointGuid", accessPoint, "SourceEntityGuid", camera));

            Assert.IsType<AccessPointGroupContent>(content);
            Assert.Equal(group, ((AccessPointGroupContent)content).EntityGuid);
            // An access point with no group yields null rather than falling back to the camera
            // source.
            Assert.Null(m_service.Build(Fields("AccessPointGuid", lonely, "SourceEntityGuid", camera)));
        }

        [Fact]
        public void TilePlugin_ContentFollowsItsDisplayMode()
        {
            // Three plugins: a map with a file, a map whose file is Guid.Empty, and an external
            // application with a URL.
            Guid map = AddTilePlugin(EntityType.TilePlugin, TilePluginDisplayMode.Map, Guid.NewGuid(), null);
            Guid mapWithoutFile = AddTilePlugin(EntityType.TilePlugin, TilePluginDisplayMode.Map, Guid.Empty, null);
            Guid web = AddTilePlugin(EntityType.TilePlugin, TilePluginDisplayMode.ExternalApplication, Guid.Empty, "http://localhost/");

            // Plugin contents come back as the Current item of what Build returns.
            Assert.IsType<MapContent>(m_service.Build(Fields("TilePluginGuid", map)).Current);
            // A map display needs a file, so Guid.Empty gives no content.
            Assert.Null(m_service.Build(Fields("TilePluginGuid", mapWithoutFile)));
            var webContent = Assert.IsType<WebContent>(m_service.Build(Fields("TilePluginGuid", web)).Current);
            // The web content is keyed by the plugin's own guid.
            Assert.Equal(web, webContent.EntityGuid);
        }

        [Fact]
        public void SubContents_AreBuiltOnlyForWebApplications()
        {
            Guid application = AddTilePlugin(EntityType.WebApplication, TilePluginDisplayMode.ExternalApplication, Guid.Empty, "http://localhost/");
            Guid camera = Add<IBOEntity>(EntityType.Camera).EntityGuid;

            // An empty field collection is enough, because the entity guid alone decides.
            var contents = m_service.BuildSubContents(application, Fields());

            Assert.Equal(application, Assert.IsType<WebContent>(Assert.Single(contents)).EntityGuid);
            // Any other entity type gives an empty sequence, not null.
            Assert.Empty(m_service.BuildSubContents(camera, Fields()));
        }

        [Fact]
        public void CustomEvent_ShowsItsTileContent_ElseItsSourceForInternalEvents()
        {
            Guid camera = Add<IBOEntity>(EntityType.Camera).EntityGuid;
            Guid door = Add<IBOEntity>(EntityType.Door).EntityGuid;
            var payload = new CustomEventPayload { TileContent = door.ToString() };

            // The payload's TileContent holds a guid as text, and it wins over the source entity
            // given alongside it.
            var fromPayload = m_service.Build(Fields("EventType", EventType.CustomEvent, "CustomEventPayload", payload, "CustomEventID", -4, "SourceEntityGuid", camera));
            // Without a payload, CustomEventID -4 falls back to the source entity.
            var internalEvent = m_service.Build(Fields("EventType", EventType.CustomEvent, "CustomEventID", -4, "SourceEntityGuid", camera));

            Assert.Equal(new[] { door }, EntityGuids(fromPayload));
            Assert.IsType<CustomEventContent>(internalEvent);
            Assert.Equal(new[] { camera }, EntityGuids(internalEvent));
            // With ID 12 instead of -4 and the same source, no content is built.
            Assert.Null(m_service.Build(Fields("EventType", EventType.CustomEvent, "CustomEventID", 12, "SourceEntityGuid", camera)));
        }

        [Fact]
        public void Event_IsShownWhenItsSourceIsKnown()
        {
            Guid camera = Add<IBOEntity>(EntityType.Camera).EntityGuid;

            var content = m_service.Build(Fields("SourceEntityGuid", camera));

            Assert.Equal(camera, Assert.IsType<EventContent>(content).Source);
            // A guid missing from the dictionary and Guid.Empty both give null.
            Assert.Null(m_service.Build(Fields("SourceEntityGuid", Guid.NewGuid())));
            Assert.Null(m_service.Build(Fields("SourceEntityGuid", Guid.Empty)));
        }

        [Fact]
        public void CardholderGroup_ShowsItsMembers_BelowFiftyOnly()
        {
            // Fifty cardholders, enough to build one group just under fifty members and one at
            // fifty.
            Guid[] members = Enumerable.Range(0, 50).Select(i => Add<IBOEntity>(EntityType.Cardholder).EntityGuid).ToArray();
            Guid small = AddCardholderGroup(Guid.NewGuid(), members.Take(49)).EntityGuid;
            Guid large = AddCardholderGroup(Guid.NewGuid(), members).EntityGuid;
            // The AllCardholders guid is used as this group's own guid, with only two members.
            Guid all = AddCardholderGroup(Guids.AllCardholders, members.Take(2)).EntityGuid;

            // This overload takes an entity guid rather than fields.
            var smallContent = m_service.Build(small);

            // The title is the group's name, which Add sets to "group" for every cardholder group.
            Assert.Equal("group", ((TileContentGroup)smallContent).Title);
            Assert.Equal(members.Take(49), EntityGuids(smallContent));
            // With 50 members, and for the all-cardholders group even with 2, the content holds
            // only the group itself; 49 members are expanded, 50 are not.
            Assert.Equal(new[] { large }, EntityGuids(m_service.Build(large)));
            Assert.Equal(new[] { all }, EntityGuids(m_service.Build(all)));
        }

        private T Find<T>(Guid guid) where T : class, IBOEntity
        {
            IBOEntity entity;
            // The as T cast turns a stored entity of another interface into null, for instance a
            // plain entity asked for as an access point.
            return m_entities.TryGetValue(guid, out entity) ? entity as T : null;
        }

        private T Add<T>(EntityType type, Action<Mock<T>> setup = null) where T : class, IBOEntity
        {
            // Gives each entity a fresh guid; the other overload lets the caller pick the guid, as
            // for the all-cardholders group.
            return Add(Guid.NewGuid(), type, setup);
        }

        private T Add<T>(Guid guid, EntityType type, Action<Mock<T>> setup) where T : class, IBOEntity
        {
            // Guid, type and name are set up first, so the caller's setup runs afterwards and can
            // add to them or override them.
            var entity = new Mock<T>();
            entity.SetupGet(e => e.EntityGuid).Returns(guid);
            entity.SetupGet(e => e.Type).Returns(type);
            entity.SetupGet(e => e.Name).Returns(type == EntityType.CardholderGroup ? "group" : type.ToString());
            setup?.Invoke(entity);
            // An existing entry with the same guid is replaced.
            m_entities[guid] = entity.Object;
            return entity.Object;
        }

        private Guid AddTilePlugin(EntityType type, TilePluginDisplayMode mode, Guid file, string url)
        {
            // Tile plugins and web applications share this mock type and differ only by their
            // EntityType.
            return Add<IBOTilePlugin>(type, m =>
            {
                m.SetupGet(p => p.DisplayMode).Returns(mode);
                m.SetupGet(p => p.File).Returns(file);
                m.SetupGet(p => p.Url).Returns(url);
            }).EntityGuid;
        }

        private IBOCardholderGroup AddCardholderGroup(Guid guid, IEnumerable<Guid> members)
        {
            // ToList copies the members when the group is set up, so Take runs once and Children
            // returns that same list on every call.
            return Add<IBOCardholderGroup>(guid, EntityType.CardholderGroup, m => m.SetupGet(g => g.Children).Returns(members.ToList()));
        }

        /// <summary>
        /// Arguments alternate a string name and its value, so their count must be even; with no
        /// arguments the collection is empty.
        /// </summary>
        private static FieldsCollection Fields(params object[] namesAndValues)
        {
            var fields = new FieldsCollection();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                fields.Add((string)namesAndValues[i], namesAndValues[i + 1]);
            }
            return fields;
        }

        private static IEnumerable<Guid> EntityGuids(ITileContentGroup content)
        {
            // Each content must be an IEntityContent or the cast throws; ToList fixes the order
            // for comparison.
            return content.Contents.Cast<IEntityContent>().Select(c => c.EntityGuid).ToList();
        }
    }
}
