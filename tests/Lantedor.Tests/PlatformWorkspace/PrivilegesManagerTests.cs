/*
 * Checks PrivilegesManager against an in-process directory with one non-administrator operator, a
 * door, a camera, a patroller, a zone, a server and a partition. The partition's members are the
 * operator, the door, the camera and the patroller. The operator's granted and denied privileges
 * and the partition's own privileges come from the arguments of CreateClient. Each manager is
 * initialized with the client's proxy before the operator logs on, and its answers depend on that
 * logon. The last test first adds plugin privileges from a file and then builds its own client.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Platform.Security.Privileges;
using Lantedor.Platform.Workspace.Privileges;
using Lantedor.Synergis.Common.Enumerations;
using Xunit;

namespace Lantedor.Tests.PlatformWorkspace
{
    public sealed class PrivilegesManagerTests
    {
        /// <summary>
        /// Fixed ids, so that the partition's member elements can refer to the same entities.
        /// </summary>
        static readonly Guid Operator = new Guid("13000000-0000-0000-0000-000000000001");
        static readonly Guid Lobby = new Guid("13000000-0000-0000-0000-000000000010");
        static readonly Guid Cameras = new Guid("13000000-0000-0000-0000-000000000011");
        static readonly Guid Patrol = new Guid("13000000-0000-0000-0000-000000000012");

        readonly DirectoryClient m_client;
        readonly PrivilegesManager m_privileges = new PrivilegesManager();

        public PrivilegesManagerTests()
        {
            // Grants AddDoors and ViewCameras and denies ViewDoors, which lets the tests tell
            // creation apart from visibility.
            m_client = CreateClient("AddDoors,ViewCameras", "ViewDoors");
            m_privileges.Initialize(m_client.Proxy);
        }

        static DirectoryClient CreateClient(string privileges, string deniedPrivileges, string partitionPrivileges = "")
        {
            var root = new XElement("directory", new XAttribute("user", "operator"), new XAttribute("password", "secret"),
                Entity(EntityType.User, Operator, "operator", new XAttribute("administrator", false), new XAttribute("privileges", privileges), new XAttribute("deniedPrivileges", deniedPrivileges)),
                Entity(EntityType.Door, Lobby, "Lobby door"),
                Entity(EntityType.Camera, Cameras, "Lobby camera"),
                Entity(EntityType.Patroller, Patrol, "Patrol car"),
                Entity(EntityType.Zone, Guid.NewGuid(), "Perimeter"),
                Entity(EntityType.Server, Guid.NewGuid(), "Main server"),
                Entity(EntityType.Partition, Guid.NewGuid(), "Main", new XAttribute("privileges", partitionPrivileges),
                    Member(Operator), Member(Lobby), Member(Cameras), Member(Patrol)));
            return new DirectoryClient(new InProcessDirectory(new XDocument(root)));
        }

        static XElement Entity(EntityType type, Guid guid, string name, params object[] content)
        {
            return new XElement("entity", new XAttribute("type", type), new XAttribute("guid", guid), new XAttribute("name", name), content);
        }

        static XElement Member(Guid guid)
        {
            return new XElement("member", new XAttribute("guid", guid));
        }

        [Fact]
        public void CreationAndVisibilityNeedTheAccessAndThePrivilegeOfTheirTable()
        {
            m_client.LogOn("operator", "secret");

            // Door creation follows AddDoors, while camera creation stays off although ViewCameras
            // is granted, so a view privilege does not allow creation. Patroller creation is
            // expected on with neither patrollers nor creation named in the operator's lists.
            Assert.True(m_privileges.IsEntityCreationEnabled(EntityType.Door));
            Assert.False(m_privileges.IsEntityCreationEnabled(EntityType.Zone));
            Assert.True(m_privileges.IsEntityCreationEnabled(EntityType.Patroller));
            Assert.False(m_privileges.IsEntityCreationEnabled(EntityType.Camera));
            Assert.False(m_privileges.IsEntityCreationEnabled(EntityType.Alarm));

            // Door visibility is off because ViewDoors is denied, even though AddDoors is granted,
            // so creation and visibility are judged separately.
            Assert.True(m_privileges.IsEntityVisibilityEnabled(EntityType.Camera));
            Assert.False(m_privileges.IsEntityVisibilityEnabled(EntityType.Door));
            Assert.False(m_privileges.IsEntityVisibilityEnabled(EntityType.Patroller));
            Assert.True(m_privileges.IsEntityVisibilityEnabled(EntityType.Server));
        }

        [Fact]
        public void APrivilegeIsGrantedOnlyWhileLoggedOn()
        {
            // Before LogOn no privilege is granted, not even one in the user's list.
            Assert.False(m_privileges.HasPrivilege(Privilege.AddDoors));
            m_client.LogOn("operator", "secret");

            Assert.True(m_privileges.HasPrivilege(Privilege.AddDoors));
            Assert.True(m_privileges.HasPrivileges(Privilege.AddDoors, Privilege.ViewCameras));
            // HasPrivileges needs every privilege it is given, and the denied ViewDoors fails the
            // pair.
            Assert.False(m_privileges.HasPrivileges(Privilege.AddDoors, Privilege.ViewDoors));
            // Assert.Throws matches the exact type, so a second Initialize must throw
            // System.Exception itself and not a subclass.
            Assert.Throws<Exception>(() => m_privileges.Initialize(m_client.Proxy));
        }

        [Fact]
        public void AnUndefinedActionPrivilegeOfAPluginIsGrantedThroughThePartitions()
        {
            var action = Guid.NewGuid();
            var task = Guid.NewGuid();
            // The file is deleted right after AppendCustomPrivileges returns, so the parser must
            // read it during that call.
            string file = Path.Combine(Path.GetTempPath(), "plugin-" + Guid.NewGuid().ToString("N") + ".privileges.xml");
            new XDocument(new XElement("Privileges",
                new XElement("Privilege", new XAttribute("Id", action), new XAttribute("Name", "Open gate"), new XAttribute("Type", "Action")),
                new XElement("Privilege", new XAttribute("Id", task), new XAttribute("Name", "Gate task"), new XAttribute("Type", "Task")))).Save(file);
            try
            {
                PrivilegeParser.AppendCustomPrivileges(file);
            }
            finally
            {
                File.Delete(file);
            }
            // The operator has no privileges of its own, so both plugin ids can only be granted
            // through the partition.
            DirectoryClient client = CreateClient(string.Empty, string.Empty, action + "," + task);
            var privileges = new PrivilegesManager();
            privileges.Initialize(client.Proxy);
            client.LogOn("operator", "secret");

            // Through the partition the Action privilege is granted while the Task privilege is
            // not, and an id that was never registered is refused.
            Assert.True(privileges.HasPrivilege(action));
            Assert.False(privileges.HasPrivilege(task));
            Assert.False(privileges.HasPrivilege(Guid.NewGuid()));

            // Denying the action on the user while the partition grants it leaves the action
            // refused, so the user's denial prevails.
            DirectoryClient denied = CreateClient(string.Empty, action.ToString(), action.ToString());
            var deniedPrivileges = new PrivilegesManager();
            deniedPrivileges.Initialize(denied.Proxy);
            denied.LogOn("operator", "secret");
            Assert.False(deniedPrivileges.HasPrivilege(action));
        }
    }
}
