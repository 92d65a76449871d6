/*
 * Checks UserTaskHelper, which creates, reads, renames, saves and deletes tasks through the
 * workspace. Private tasks are kept in the current user's XmlLayouts, and public tasks become
 * directory entities that are members of a partition. While logged off, or with a partition that
 * does not exist, creation returns null and changes return false.
 */
using System;
using Lantedor.Sentinel.Common.XmlBusinessObjects.User;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Tasks;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsData
{
    public class UserTaskHelperTests
    {
        /// <summary>
        /// A fixed task type, so GetTask can be compared against it.
        /// </summary>
        static readonly Guid TaskType = new Guid("22222222-0000-0000-0000-000000000001");

        [Fact]
        public void PrivateTaskIsKeptInTheUsersLayoutsAndRenamedAndDeletedThere()
        {
            var directory = new TestDirectory().LogOn();
            var helper = new UserTaskHelper(directory.Workspace);

            // With an empty partition and the last argument true, the task is private.
            IUserTask task = helper.CreateTask("Lobby watch", TaskType, "<context/>", Guid.Empty, true);

            Assert.NotNull(task);
            // The user's XmlLayouts are deserialized to confirm the task is stored among the
            // private tasks.
            Assert.Contains(task.Guid, UserLayouts.Deserialize(directory.Client.Proxy.EntityManager.CurrentUser.XmlLayouts).PrivateTasks.ConvertAll(t => t.Guid));
            Assert.Equal("Lobby watch", helper.GetTask(task.Guid).Name);

            Assert.True(helper.RenameTask(task.Guid, "Night watch"));
            // SaveTask replaces the stored context, which GetTask then returns.
            Assert.True(helper.SaveTask(task.Guid, "<context page='2'/>"));
            IUserTask saved = helper.GetTask(task.Guid);
            Assert.Equal("Night watch", saved.Name);
            Assert.Equal("<context page='2'/>", saved.Context);

            Assert.True(helper.DeleteTask(task.Guid));
            Assert.Null(helper.GetTask(task.Guid));
        }

        [Fact]
        public void PublicTaskIsAnEntityOfItsPartition()
        {
            var directory = new TestDirectory().LogOn();
            var helper = new UserTaskHelper(directory.Workspace);

            // This overload takes an extra Guid before the context. With a real partition and
            // false, it creates a public task entity.
            IUserTask task = helper.CreateTask("Shared view", TaskType, Guid.NewGuid(), "ctx", TestDirectory.Partition, false);

            Assert.NotNull(task);
            Assert.Contains(task.Guid, directory.Directory.Find(TestDirectory.Partition).Members);
            Assert.Contains(task.Guid, helper.GetPublicTasks());
            Assert.Equal(TaskType, helper.GetTask(task.Guid).TaskType);
            // Creating a public task also records its partition as the user's last selected
            // partition.
            Assert.Equal(TestDirectory.Partition, directory.Client.Proxy.EntityManager.CurrentUser.LastSelectedPartition);

            Assert.True(helper.RenameTask(task.Guid, "Renamed"));
            // Renaming changes the entity's name in the directory itself.
            Assert.Equal("Renamed", directory.Directory.Find(task.Guid).Name);

            Assert.True(helper.DeleteTask(task.Guid));
            Assert.DoesNotContain(task.Guid, helper.GetPublicTasks());
            // Deleting removes the task from the helper's public list and from the partition's
            // members.
            Assert.DoesNotContain(task.Guid, directory.Directory.Find(TestDirectory.Partition).Members);
        }

        [Fact]
        public void NothingIsDoneWhileLoggedOffOrInAPartitionThatIsNot()
        {
            // Not logged on, so every call below must fail without throwing.
            var directory = new TestDirectory();
            var helper = new UserTaskHelper(directory.Workspace);

            Assert.Null(helper.CreateTask("Lost", TaskType, "ctx", TestDirectory.Partition, false));
            // While logged off, RenameTask returns false even for an existing entity.
            Assert.False(helper.RenameTask(TestDirectory.Camera, "x"));

            directory.LogOn();
            // A new Guid names no partition, so creation returns null even after logon.
            Assert.Null(helper.CreateTask("Lost", TaskType, "ctx", Guid.NewGuid(), false));
            Assert.Null(helper.GetTask(Guid.Empty));
        }
    }
}
