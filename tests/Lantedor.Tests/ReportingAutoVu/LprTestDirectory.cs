/*
 * Builds an XML directory with a logged-on administrator and the fixed entities the LPR tests
 * refer to, then exposes it through the workspace interface the reports take. The constructor
 * appends the caller's data after the fixed entities, creates the in-process directory, logs the
 * client on with the credentials stored on the root and only then builds the workspace, whose
 * members read from the logged-on client. WithLprSettings changes the document afterwards, and
 * RunAndWait drives any report until it completes.
 */
using System;
using System.Threading;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting;
using Lantedor.Workspace.Services;
using Xunit;

namespace Lantedor.Tests.ReportingAutoVu
{
    /// <summary>
    /// A small in-process directory with LPR data (a parking facility with two inventories and their reads), its client
    /// logged on as its administrator, and a workspace over it.
    /// </summary>
    internal sealed class LprTestDirectory
    {
        /// <summary>
        /// Fixed ids, so tests and data builders in other classes can refer to the same entities;
        /// they differ only in their last digits.
        /// </summary>
        public static readonly Guid Admin = new Guid("22222222-0000-0000-0000-000000000001");
        public static readonly Guid Patroller = new Guid("22222222-0000-0000-0000-000000000010");
        public static readonly Guid Unit = new Guid("22222222-0000-0000-0000-000000000011");
        public static readonly Guid Rule = new Guid("22222222-0000-0000-0000-000000000020");
        /// <summary>
        /// The role set as master role of the rule and as external system of both inventories.
        /// </summary>
        public static readonly Guid LotManager = new Guid("22222222-0000-0000-0000-000000000021");
        /// <summary>
        /// Ids of the rule's two locations, tokens Zone A with Row 1 and Row 2.
        /// </summary>
        public static readonly Guid Row1 = new Guid("22222222-0000-0000-0000-000000000031");
        public static readonly Guid Row2 = new Guid("22222222-0000-0000-0000-000000000032");

        public LprTestDirectory(params XElement[] data)
        {
            // The user and password attributes are the credentials LogOn uses below; data passed
            // in is appended after the fixed entities.
            var root = new XElement("directory", new XAttribute("user", "admin"), new XAttribute("password", "secret"),
                Entity(EntityType.User, Admin, "admin"),
                Entity(EntityType.Patroller, Patroller, "Car 12"),
                Entity(EntityType.LprUnit, Unit, "Unit A"),
                new XElement("entity", new XAttribute("type", "Role"), new XAttribute("guid", LotManager), new XAttribute("name", "Lot manager")),
                Entity(EntityType.LprMlpiRule, Rule, "Lot P1", new XAttribute("masterRole", LotManager),
                    new XElement("location", new XAttribute("id", Row1), new XAttribute("tokens", "Zone A,Row 1")),
                    new XElement("location", new XAttribute("id", Row2), new XAttribute("tokens", "Zone A,Row 2")),
                    Inventory(1, "2026-01-05T08:00:00Z", "2026-01-05T08:30:00Z"),
                    Inventory(2, "2026-01-05T12:00:00Z", "2026-01-05T12:30:00Z")),
                Entity(EntityType.SystemConfiguration, Guids.SystemConfiguration, "System"),
                data);
            Directory = new InProcessDirectory(new XDocument(root));
            Client = new DirectoryClient(Directory);
            Client.LogOn("admin", "secret");
            WorkspaceTarget = new TestWorkspace(Client);
            // Presents TestWorkspace through the IWorkspace interface the reports are initialized
            // with.
            Workspace = MemberDispatchProxy.Create<Epsilon.Common.Interfaces.Workspace.IWorkspace>(WorkspaceTarget);
        }

        public InProcessDirectory Directory { get; }

        public DirectoryClient Client { get; }

        public TestWorkspace WorkspaceTarget { get; }

        public Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; }

        /// <summary>
        /// Sets the licence plate management settings of the system configuration (their XML).
        /// </summary>
        public LprTestDirectory WithLprSettings(string settings)
        {
            // Adds a configElement of the licence plate management type to the system
            // configuration entity; the XML string becomes the element's text, not parsed child
            // elements. Each call adds another element, and returning this lets the call chain
            // onto the constructor.
            Directory.Find(Guids.SystemConfiguration).Element.Add(new XElement("configElement",
                new XAttribute("type", SystemConfigurationType.LicensePlateManagement), new XAttribute("id", Guid.Empty), settings));
            return this;
        }

        public static XElement Entity(EntityType type, Guid guid, string name, params object[] content)
        {
            return new XElement("entity", new XAttribute("type", type), new XAttribute("guid", guid), new XAttribute("name", name), content);
        }

        /// <summary>
        /// A completed inventory between start and end, owned by the lot manager role.
        /// </summary>
        public static XElement Inventory(int id, string start, string end)
        {
            return new XElement("inventory", new XAttribute("id", id), new XAttribute("start", start), new XAttribute("end", end),
                new XAttribute("status", "Completed"), new XAttribute("externalSystem", LotManager));
        }

        /// <summary>
        /// A read of the facility's inventory, by the test unit and patroller.
        /// </summary>
        public static XElement Read(string plate, string time, int inventory, Guid lot, int parkedSeconds, params object[] content)
        {
            // parkedSeconds is written as timeSpanParked; inventory and lot tie the read to an
            // inventory index and a location such as Row1.
            return new XElement("lprRead", new XAttribute("id", Guid.NewGuid()), new XAttribute("plate", plate), new XAttribute("state", "QC"),
                new XAttribute("timestamp", time), new XAttribute("unit", Unit), new XAttribute("patroller", Patroller), new XAttribute("user", Admin),
                new XAttribute("zone", Rule), new XAttribute("lot", lot), new XAttribute("inventoryIndex", inventory),
                new XAttribute("timeSpanParked", parkedSeconds), new XAttribute("x", -73.5), new XAttribute("y", 45.5), content);
        }

        /// <summary>
        /// Runs a report and waits until it has ended.
        /// </summary>
        public static void RunAndWait(ReportBase report)
        {
            // The handler is attached before Run so a completion raised during Run itself is still
            // seen; a report that does not end within 20 seconds fails the test.
            using (var completed = new ManualResetEventSlim())
            {
                EventHandler<ReportCompletedEventArg> handler = (sender, e) => completed.Set();
                report.Completed += handler;
                report.Run();
                Assert.True(completed.Wait(TimeSpan.FromSeconds(20)), "The report did not end.");
                report.Completed -= handler;
            }
        }

        /// <summary>
        /// The members of the workspace the reports read.
        /// </summary>
        internal sealed class TestWorkspace
        {
            readonly DirectoryClient m_client;

            public TestWorkspace(DirectoryClient client)
            {
                m_client = client;
            }

            public Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy => m_client.Proxy;

            public ServiceCollection Services { get; } = new ServiceCollection();

            /// <summary>
            /// A new privileges manager over this object on each access, whose privilege checks are
            /// answered by HasPrivilege.
            /// </summary>
            public Epsilon.Common.Interfaces.Privileges.IPrivilegesManager Privileges => MemberDispatchProxy.Create<Epsilon.Common.Interfaces.Privileges.IPrivilegesManager>(this);

            /// <summary>
            /// Whether the directory grants the privilege to the logged-on user.
            /// </summary>
            public bool HasPrivilege(Privilege privilege) => m_client.Proxy.SecurityManager.IsPrivilegeGranted(privilege, m_client.Proxy.CurrentUserGuid, Guid.Empty);

            /// <summary>
            /// Always reports initialized; connected follows the client's logon.
            /// </summary>
            public bool IsInitialized => true;

            public bool IsConnected => m_client.IsLoggedOn;
        }
    }
}
