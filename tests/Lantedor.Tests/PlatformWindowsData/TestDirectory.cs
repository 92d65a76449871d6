/*
 * Builds one XML document of entities, an in-process directory over it, a DirectoryClient over
 * that, and an IWorkspace proxy for the tests to share. Construction logs nobody on. LogOn uses
 * fixed credentials that match the root's user and password attributes only while the default user
 * name is kept. The static Guids name fixed entities so tests can find them again, and Entity and
 * Member build XML for extra entities.
 */
using System;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Workspace.Services;

namespace Lantedor.Tests.PlatformWindowsData
{
    /// <summary>
    /// A small in-process directory, its client logged on as its administrator, and a workspace over it.
    /// </summary>
    internal sealed class TestDirectory
    {
        /// <summary>
        /// Fixed Guids so tests can refer to these entries without a lookup.
        /// </summary>
        public static readonly Guid Admin = new Guid("11111111-0000-0000-0000-000000000001");
        public static readonly Guid Operator = new Guid("11111111-0000-0000-0000-000000000002");
        public static readonly Guid Building = new Guid("11111111-0000-0000-0000-000000000010");
        public static readonly Guid Lobby = new Guid("11111111-0000-0000-0000-000000000011");
        public static readonly Guid Camera = new Guid("11111111-0000-0000-0000-000000000020");
        public static readonly Guid Partition = new Guid("11111111-0000-0000-0000-000000000030");
        public static readonly Guid Guards = new Guid("11111111-0000-0000-0000-000000000040");

        /// <summary>
        /// systemConfiguration replaces the default SystemConfiguration entity, as the licence and
        /// event tests do. user names the Admin entry and the directory's logon name, and
        /// administrator sets that user's flag.
        /// </summary>
        public TestDirectory(XElement systemConfiguration = null, string user = "admin", bool administrator = true)
        {
            // Building holds Lobby. Main holds Building, Lobby and Camera but neither user nor
            // Guards. Root holds no members.
            var root = new XElement("directory", new XAttribute("user", user), new XAttribute("password", "secret"),
                Entity(EntityType.User, Admin, user, new XAttribute("administrator", administrator)),
                Entity(EntityType.User, Operator, "operator"),
                Entity(EntityType.Area, Building, "Building", Member(Lobby)),
                Entity(EntityType.Area, Lobby, "Lobby"),
                Entity(EntityType.Camera, Camera, "Lobby camera", new XAttribute("logicalId", 7)),
                Entity(EntityType.Partition, Partition, "Main", Member(Building), Member(Lobby), Member(Camera)),
                Entity(EntityType.UserGroup, Guards, "Guards"),
                systemConfiguration ?? Entity(EntityType.SystemConfiguration, Guids.SystemConfiguration, "System"),
                Entity(EntityType.Partition, Guids.RootPartition, "Root"));
            Directory = new InProcessDirectory(new XDocument(root));
            Client = new DirectoryClient(Directory);
            WorkspaceTarget = new TestWorkspace(Client);
            // Tested code receives the IWorkspace interface, while WorkspaceTarget holds the
            // members behind it.
            Workspace = MemberDispatchProxy.Create<Epsilon.Common.Interfaces.Workspace.IWorkspace>(WorkspaceTarget);
        }

        public InProcessDirectory Directory { get; }

        public DirectoryClient Client { get; }

        public TestWorkspace WorkspaceTarget { get; }

        public Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; }

        public TestDirectory LogOn()
        {
            // The password matches the root's password attribute. The user name matches only when
            // the constructor's default user is used.
            Client.LogOn("admin", "secret");
            return this;
        }

        public static XElement Entity(EntityType type, Guid guid, string name, params object[] content)
        {
            // content may mix attributes and child elements such as members; XElement ignores null
            // items in it.
            return new XElement("entity", new XAttribute("type", type), new XAttribute("guid", guid), new XAttribute("name", name), content);
        }

        public static XElement Member(Guid guid)
        {
            return new XElement("member", new XAttribute("guid", guid));
        }

        /// <summary>
        /// The members of the workspace the tested code reads.
        /// </summary>
        internal sealed class TestWorkspace
        {
            readonly DirectoryClient m_client;

            public TestWorkspace(DirectoryClient client)
            {
                m_client = client;
            }

            /// <summary>
            /// Read through to the client each time, so it reflects the current logon.
            /// </summary>
            public Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy => m_client.Proxy;

            public ServiceCollection Services { get; } = new ServiceCollection();

            public bool IsInitialized => true;

            /// <summary>
            /// IsInitialized is always true, while IsConnected follows the client's logon state.
            /// </summary>
            public bool IsConnected => m_client.IsLoggedOn;

            public ApplicationType ApplicationType { get; set; } = ApplicationType.SecurityDesk;
        }
    }
}
