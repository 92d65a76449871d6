using System;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Moq;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.Configurations
{
    /// <summary>
    /// A configuration page edits its entity (BeginEdit), commits it through EntityConfigurationHelper.UpdateDS and
    /// rolls back what was changed since through the entity manager.
    /// </summary>
    public class EntityConfigurationTests
    {
        static readonly Guid Camera = Guid.NewGuid();

        static DirectoryClient LogOn()
        {
            var root = new XElement("directory", new XAttribute("user", "admin"), new XAttribute("password", "secret"),
                new XElement("entity", new XAttribute("type", EntityType.User), new XAttribute("guid", Guid.NewGuid()), new XAttribute("name", "admin")),
                new XElement("entity", new XAttribute("type", EntityType.Camera), new XAttribute("guid", Camera), new XAttribute("name", "Dock")));
            var client = new DirectoryClient(new InProcessDirectory(new XDocument(root)));
            client.LogOn("admin", "secret");
            return client;
        }

        [Fact]
        public void ACommittedNameStays_ALaterChangeIsRolledBack()
        {
            DirectoryClient client = LogOn();
            IDatastoreProxy proxy = client.Proxy;
            var workspace = new Mock<IWorkspace>();
            workspace.Setup(w => w.Proxy).Returns(proxy);

            IBOEntity camera = proxy.EntityManager.GetEntity<IBOEntity>(Camera);
            Assert.True(camera.BeginEdit());
            camera.Name = "Loading dock";
            Assert.True(EntityConfigurationHelper.UpdateDS(workspace.Object));

            camera.Name = "Yard";
            Assert.True(proxy.EntityManager.Rollback());
            Assert.Equal("Loading dock", proxy.EntityManager.GetEntity<IBOEntity>(Camera).Name);
        }
    }
}
