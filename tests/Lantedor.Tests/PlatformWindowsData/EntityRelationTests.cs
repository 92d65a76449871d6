/*
 * Checks EntityRelation managers, which GetManager picks by EntityType over the test workspace, as
 * they add and remove child entities in the in-process directory. Each test logs on a fresh
 * TestDirectory, loads entities through the client's EntityManager, acts through a relation, then
 * reads membership straight from the directory to see the change. SupportsAdd depends on the
 * user's access as well as the pair. An unprivileged user passes once added to the partition that
 * holds both entities.
 */
using System;
using System.Collections.Generic;
using Lantedor.DirectoryServer;
using Lantedor.Platform.Windows.Data.CopyConfig.Providers;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.EntityRelations;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsData
{
    public class EntityRelationTests
    {
        [Fact]
        public void AreaTakesAndReleasesACamera()
        {
            var directory = new TestDirectory().LogOn();
            var entities = directory.Client.Proxy.EntityManager;
            var lobby = entities.GetEntity<IBOArea>(TestDirectory.Lobby);
            var camera = entities.GetEntity<IBOEntity>(TestDirectory.Camera);

            // For Area the manager is an AreaHierarchicalRelation. Its AddChild and RemoveChild
            // are then called as static methods.
            EntityRelation relation = EntityRelation.GetManager(EntityType.Area, directory.Workspace);

            Assert.IsType<AreaHierarchicalRelation>(relation);
            Assert.True(relation.SupportsAdd(lobby, camera));
            Assert.True(AreaHierarchicalRelation.AddChild(lobby, camera));
            // Membership is read from the raw directory entry, proving the change reached the
            // store and not only the client object.
            Assert.Contains(TestDirectory.Camera, directory.Directory.Find(TestDirectory.Lobby).Members);
            Assert.True(AreaHierarchicalRelation.RemoveChild(lobby, camera));
            Assert.DoesNotContain(TestDirectory.Camera, directory.Directory.Find(TestDirectory.Lobby).Members);
        }

        [Fact]
        public void AddingNeedsASupportedChildAndAccessToBoth()
        {
            // With administrator false, the logged-on user is a plain user who belongs to no
            // partition yet.
            var directory = new TestDirectory(administrator: false).LogOn();
            var entities = directory.Client.Proxy.EntityManager;
            EntityRelation relation = EntityRelation.GetManager(EntityType.Area, directory.Workspace);

            Assert.False(relation.SupportsAdd(entities.GetEntity<IBOEntity>(TestDirectory.Lobby), entities.GetEntity<IBOEntity>(TestDirectory.Camera)));
            Assert.False(relation.SupportsAdd(entities.GetEntity<IBOEntity>(TestDirectory.Lobby), entities.GetEntity<IBOEntity>(TestDirectory.Guards)));
            // The overload with an out flag also reports why the add is refused. Here
            // insufficientPrivilege is true, which points to access rather than the pair itself.
            Assert.False(relation.SupportsAdd(entities.GetEntity<IBOEntity>(TestDirectory.Lobby), entities.GetEntity<IBOEntity>(TestDirectory.Camera), null, out bool insufficientPrivilege));
            Assert.True(insufficientPrivilege);

            // Adding the user to the Main partition, which holds Lobby and Camera, gives the
            // access the earlier check lacked.
            directory.Directory.Find(TestDirectory.Partition).Members.Add(TestDirectory.Admin);
            Assert.True(relation.SupportsAdd(entities.GetEntity<IBOEntity>(TestDirectory.Lobby), entities.GetEntity<IBOEntity>(TestDirectory.Camera)));
            // Camera has no relation manager, so GetManager returns null instead of throwing.
            Assert.Null(EntityRelation.GetManager(EntityType.Camera, directory.Workspace));
        }

        [Fact]
        public void CardholderGroupTakesACardholder()
        {
            var directory = new TestDirectory().LogOn();
            Guid cardholder = Guid.NewGuid(), group = Guid.NewGuid();
            // Entities added straight to the directory after logon can be loaded through the
            // client proxy.
            directory.Directory.Add(new DirectoryEntity(TestDirectory.Entity(EntityType.Cardholder, cardholder, "Ada Keller")));
            directory.Directory.Add(new DirectoryEntity(TestDirectory.Entity(EntityType.CardholderGroup, group, "Night shift")));
            var entities = directory.Client.Proxy.EntityManager;

            Assert.IsType<CardholderHierarchicalRelation>(EntityRelation.GetManager(EntityType.Cardholder, directory.Workspace));
            // The CardholderGroup manager puts the cardholder into the group's member list in the
            // directory.
            Assert.True(EntityRelation.GetManager(EntityType.CardholderGroup, directory.Workspace).AddChild(entities.GetEntity<IBOEntity>(group), entities.GetEntity<IBOEntity>(cardholder)));
            Assert.Contains(cardholder, directory.Directory.Find(group).Members);
        }

        [Fact]
        public void SystemConfigurationHoldsItsChildrenThroughTheRootPartition()
        {
            var directory = new TestDirectory().LogOn();
            var entities = directory.Client.Proxy.EntityManager;

            EntityRelation relation = EntityRelation.GetManager(EntityType.SystemConfiguration, directory.Workspace);

            Assert.IsType<SystemConfigurationHierarchicalRelation>(relation);
            // Through the system configuration relation, AddChild with an area parent and a camera
            // child returns false.
            Assert.False(relation.AddChild(entities.GetEntity<IBOEntity>(TestDirectory.Lobby), entities.GetEntity<IBOEntity>(TestDirectory.Camera)));
        }

        [Fact]
        public void RoleGroupHoldingItselfIsExpandedOnce()
        {
            var directory = new TestDirectory().LogOn();
            Guid group = Guid.NewGuid(), archiver = Guid.NewGuid();
            // The group lists itself as a member as well as the archiver.
            directory.Directory.Add(new DirectoryEntity(TestDirectory.Entity(EntityType.RoleGroup, group, "Roles", TestDirectory.Member(group), TestDirectory.Member(archiver))));
            directory.Directory.Add(new DirectoryEntity(TestDirectory.Entity(EntityType.ArchiverRole, archiver, "Archiver")));

            // GetChildren follows the self-reference without looping. It returns only the
            // archiver, and the group is not counted among its own children.
            Assert.Equal(new[] { archiver }, new UnitProvider().Children(directory.Client.Proxy, new[] { group }));
        }

        /// <summary>
        /// Exposes the protected GetChildren so the test can call it.
        /// </summary>
        class UnitProvider : CopyConfigUnitProvider
        {
            public IList<Guid> Children(IDatastoreProxy proxy, IList<Guid> entities) => GetChildren(proxy, entities);
        }

        [Fact]
        public void InheritedPartitionsAreThoseOfTheParents()
        {
            var directory = new TestDirectory().LogOn();
            var lobby = directory.Client.Proxy.EntityManager.GetEntity<IBOEntity>(TestDirectory.Lobby);

            // Lobby sits under Building, and Main holds both, so Main is the only inherited
            // partition. Root holds neither and is absent.
            Assert.Equal(new[] { TestDirectory.Partition }, EntityRelation.GetInheritedPartitionMembership(directory.Client.Proxy, lobby));
        }
    }
}
