/*
 * Builds a small in-process directory and checks how entities are added to a partition through
 * EntityRelation. LogOn writes the directory as XML, starts a client on it and logs on as the
 * declared user, then returns the proxy the tests query. One test expands an area's descendants,
 * appends the area itself and inserts the whole list. The other inserts an empty selection and
 * then the area alone.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.EntityRelations;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.DrillDown
{
    /// <summary>
    /// The partition category of the drill down: an area inserted into partitions takes its hierarchy along when the
    /// user propagates, and only itself otherwise.
    /// </summary>
    public class PartitionDrillDownTests
    {
        /// <summary>
        /// The hierarchy is Site holding Floor, which holds the Dock camera; Partition is the
        /// target and starts empty.
        /// </summary>
        static readonly Guid Site = Guid.NewGuid();
        static readonly Guid Floor = Guid.NewGuid();
        static readonly Guid Camera = Guid.NewGuid();
        static readonly Guid Partition = Guid.NewGuid();

        static IDatastoreProxy LogOn()
        {
            var root = new XElement("directory", new XAttribute("user", "admin"), new XAttribute("password", "secret"),
                new XElement("entity", new XAttribute("type", EntityType.User), new XAttribute("guid", Guid.NewGuid()), new XAttribute("name", "admin")),
                new XElement("entity", new XAttribute("type", EntityType.Partition), new XAttribute("guid", Partition), new XAttribute("name", "Depot")),
                new XElement("entity", new XAttribute("type", EntityType.Area), new XAttribute("guid", Site), new XAttribute("name", "Site"),
                    new XElement("member", new XAttribute("guid", Floor))),
                new XElement("entity", new XAttribute("type", EntityType.Area), new XAttribute("guid", Floor), new XAttribute("name", "Floor"),
                    new XElement("member", new XAttribute("guid", Camera))),
                new XElement("entity", new XAttribute("type", EntityType.Camera), new XAttribute("guid", Camera), new XAttribute("name", "Dock")));
            // Each test logs on to a directory of its own, so insertions made in one test never
            // show in the other.
            var client = new DirectoryClient(new InProcessDirectory(new XDocument(root)));
            client.LogOn("admin", "secret");
            return client.Proxy;
        }

        [Fact]
        public void InsertingAnAreaWithItsChildren_PutsTheWholeHierarchyInThePartition()
        {
            IDatastoreProxy proxy = LogOn();
            var partitions = new List<IBOPartition> { proxy.EntityManager.GetEntity<IBOPartition>(Partition) };

            // The expansion returns Site's descendants, Floor then Camera, without Site itself,
            // which is why the caller appends it.
            List<Guid> expanded = EntityRelation.ExpandChildrenForAdding(proxy, new List<Guid> { Site }, new List<Guid>());
            expanded.Add(Site);
            // Returns true once something has been inserted into the given partitions.
            Assert.True(EntityRelation.AddChildrenExpanded(proxy, expanded, partitions));

            // Children keep insertion order: the descendants first, then the area that was
            // appended last.
            Assert.Equal(new[] { Floor, Camera, Site }, proxy.EntityManager.GetEntity<IBOEntity>(Partition).Children);
            // The camera, two levels down, now lists the partition among its partitions.
            Assert.Equal(new[] { Partition }, proxy.EntityManager.GetEntity<IBOEntity>(Camera).Partitions);
        }

        [Fact]
        public void InsertingOnlyTheArea_LeavesItsChildrenOut_AndAnEmptySelectionChangesNothing()
        {
            IDatastoreProxy proxy = LogOn();
            var partitions = new List<IBOPartition> { proxy.EntityManager.GetEntity<IBOPartition>(Partition) };

            // An empty selection returns false and inserts nothing.
            Assert.False(EntityRelation.AddChildrenExpanded(proxy, new List<Guid>(), partitions));
            Assert.True(EntityRelation.AddChildrenExpanded(proxy, new List<Guid> { Site }, partitions));
            // Without expansion only the area goes in, and Floor and Camera stay out.
            Assert.Equal(new[] { Site }, proxy.EntityManager.GetEntity<IBOEntity>(Partition).Children);
        }
    }
}
