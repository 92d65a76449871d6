using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.EntityBrowser
{
    /// <summary>
    /// What the entity browser and its pickers ask of the directory: the entities added and removed (the browser
    /// refreshes and drops its items), the access of the user, the parent group of an access point, the custom types.
    /// </summary>
    public class BrowserDirectoryTests
    {
        static readonly Guid Door = Guid.NewGuid();
        static readonly Guid Reader = Guid.NewGuid();
        static readonly Guid Hall = Guid.NewGuid();
        static readonly Guid Yard = Guid.NewGuid();
        static readonly Guid Tank = Guid.NewGuid();

        static IDatastoreProxy LogOn(bool administrator)
        {
            Guid user = Guid.NewGuid();
            var root = new XElement("directory", new XAttribute("user", "guard"), new XAttribute("password", "secret"),
                new XElement("entity", new XAttribute("type", EntityType.User), new XAttribute("guid", user), new XAttribute("name", "guard"), new XAttribute("administrator", administrator)),
                new XElement("entity", new XAttribute("type", EntityType.SystemConfiguration), new XAttribute("guid", Guids.SystemConfiguration), new XAttribute("name", "System"),
                    new XElement("customEntityType", new XAttribute("id", Tank), new XAttribute("name", "Tank"), new XAttribute("capabilities", "UserCreatedAtProvisioning"))),
                new XElement("entity", new XAttribute("type", EntityType.Partition), new XAttribute("guid", Guid.NewGuid()), new XAttribute("name", "Lobby"),
                    new XElement("member", new XAttribute("guid", user)), new XElement("member", new XAttribute("guid", Hall))),
                new XElement("entity", new XAttribute("type", EntityType.Partition), new XAttribute("guid", Guid.NewGuid()), new XAttribute("name", "Depot"),
                    new XElement("member", new XAttribute("guid", Yard))),
                new XElement("entity", new XAttribute("type", EntityType.Camera), new XAttribute("guid", Hall), new XAttribute("name", "Hall")),
                new XElement("entity", new XAttribute("type", EntityType.Camera), new XAttribute("guid", Yard), new XAttribute("name", "Yard")),
                new XElement("entity", new XAttribute("type", EntityType.Door), new XAttribute("guid", Door), new XAttribute("name", "Front"),
                    new XElement("member", new XAttribute("guid", Reader))),
                new XElement("entity", new XAttribute("type", EntityType.AccessPoint), new XAttribute("guid", Reader), new XAttribute("name", "Front in")));
            var client = new DirectoryClient(new InProcessDirectory(new XDocument(root)));
            Assert.True(client.LogOn("guard", "secret"));
            return client.Proxy;
        }

        [Fact]
        public void CreatingAndRemovingAnEntity_TellsTheBrowser()
        {
            IDatastoreProxy proxy = LogOn(true);
            var added = new List<EventInsertData>();
            var removed = new List<EventInsertData>();
            proxy.EntityManager.EntityAdded += (sender, e) => added.AddRange(e.Updates);
            proxy.EntityManager.EntityRemoved += (sender, e) => removed.AddRange(e.Updates);

            IBOEntity camera = proxy.EntityManager.CreateEntity<IBOEntity>(EntityType.Camera);
            Assert.Equal(new[] { camera.EntityGuid }, added.Select(u => u.EntityGuid));
            Assert.Equal(EntityType.Camera, added[0].EntityType);

            Assert.True(proxy.EntityManager.RemoveEntity(Reader));
            Assert.Equal(new[] { Reader }, removed.Select(u => u.EntityGuid));
            Assert.Empty(proxy.EntityManager.GetEntity<IBOEntity>(Door).Children);
            Assert.False(proxy.EntityManager.RemoveEntity(Reader));
            Assert.Single(removed);
        }

        [Fact]
        public void AUserHasAccessOnlyToTheEntitiesOfItsPartitions_AnAdministratorToAll()
        {
            IDatastoreProxy guard = LogOn(false);
            Assert.True(guard.EntityManager.GetEntity<IBOEntity>(Hall).LoggedOnUserHasAccess(EntityAccessLevel.View));
            Assert.False(guard.EntityManager.GetEntity<IBOEntity>(Yard).LoggedOnUserHasAccess(EntityAccessLevel.View));
            Assert.True(guard.EntityManager.GetEntity<IBOEntity>(Door).LoggedOnUserHasAccess(EntityAccessLevel.Modify));

            IDatastoreProxy administrator = LogOn(true);
            Assert.True(administrator.EntityManager.GetEntity<IBOEntity>(Yard).LoggedOnUserHasAccess(EntityAccessLevel.Modify));
        }

        [Fact]
        public void AnAccessPointNamesItsDoor_AndTheSystemItsCustomTypes_AndKeepsItsIcons()
        {
            IDatastoreProxy proxy = LogOn(true);
            Assert.Equal(Door, proxy.EntityManager.GetEntity<IBOAccessPoint>(Reader).GetParentAPG());

            IBOSystemConfiguration system = proxy.EntityManager.SystemConfiguration;
            CustomEntityTypeDescriptor tank = system.ListCustomEntityTypeDescriptors().Single();
            Assert.Equal("Tank", tank.Name);
            Assert.True(tank.HasCapability(Lantedor.Synergis.Common.Config.CustomEntityTypeCapabilities.UserCreatedAtProvisioning));
            Assert.Null(system.GetCustomEntityTypeDescriptor(Guid.NewGuid()));
            Assert.False(proxy.ObfuscateEntityNames);

            Guid icon = Guid.NewGuid();
            using (var bitmap = new Bitmap(2, 2))
            {
                Assert.True(proxy.FileCacheManager.SetCustomIcon(Guids.SystemConfiguration, bitmap, icon, false));
                Assert.False(proxy.FileCacheManager.SetCustomIcon(Guids.SystemConfiguration, bitmap, icon, false));
            }
            Assert.NotNull(proxy.FileCacheManager.GetFile(Guids.SystemConfiguration, icon));
            proxy.FileCacheManager.RemoveFile(Guids.SystemConfiguration, icon, Lantedor.Sentinel.Common.Interfaces.DatastoreProxy.FileCacheCategories.System);
            Assert.Null(proxy.FileCacheManager.GetFile(Guids.SystemConfiguration, icon));
        }
    }
}
