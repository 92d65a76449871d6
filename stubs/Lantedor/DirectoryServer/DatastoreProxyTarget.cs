// Stand-in for the directory client (the directory server is not rebuilt here): answers the datastore proxy's members
// (see DirectoryClient). The event types entities report come from the directory's data file:
//   <events entityType="Camera" types="MotionOn,MotionOff"/>          event types a type of entity reports
//   <events entityType="Area" indirect="true" types="..."/>             event types reported for the sources below
//   <events roleType="guid" types="..."/>                               event types a type of role reports
// A custom event's id is given as a number (custom events are the negative types).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.DirectoryServer
{
    public sealed class DatastoreProxyTarget
    {
        readonly DirectoryClient m_client;

        public DatastoreProxyTarget(DirectoryClient client)
        {
            m_client = client;
            EntityManagerTarget = new EntityManagerTarget(client);
            EntityManager = MemberDispatchProxy.Create<IEntityManager>(EntityManagerTarget);
            SecurityManager = MemberDispatchProxy.Create<ISecurityManager>(new SecurityManagerTarget(client));
            Login = MemberDispatchProxy.Create<ILogin>(new LoginTarget(client));
            SecurityTokenManager = new Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims.SecurityTokenManager(
                client.Directory, () => client.IsLoggedOn ? client.CurrentUser?.Name ?? client.Directory.User : null);
            NetworkManager = MemberDispatchProxy.Create<INetworkManager>(new NetworkManagerTarget(client));
            SdkCertificateManager = MemberDispatchProxy.Create<ISdkCertificateManager>(new SdkCertificateManagerTarget(client));
            FileCacheManager = MemberDispatchProxy.Create<IFileCacheManager>(new FileCacheManagerTarget(client));
            AuditTrailsManager = new AuditTrailsManager(client);
            EventManager = MemberDispatchProxy.Create<IEventManager>(new EventManagerTarget(client));
            IncidentManager = MemberDispatchProxy.Create<Lantedor.Synergis.Common.Interfaces.Incident.IIncidentManager>(new IncidentManagerTarget(client));
            MacroManager = MemberDispatchProxy.Create<IMacroManager>(new MacroManagerTarget(client));
        }

        /// <summary>
        /// Issues the access tokens of the logged-on user (see SecurityTokenManager).
        /// </summary>
        public Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims.ISecurityTokenManager SecurityTokenManager { get; }

        public INetworkManager NetworkManager { get; }

        /// <summary>
        /// The client does not run in a service domain.
        /// </summary>
        public Lantedor.ServiceModel.IServiceDomain CurrentServiceDomain => null;

        public EntityManagerTarget EntityManagerTarget { get; }

        /// <summary>
        /// Runs the report queries against the in-process directory (see ReportManagerTarget).
        /// </summary>
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IReportManager ReportManager
        {
            get
            {
                lock (this)
                {
                    return m_reportManager ?? (m_reportManager = MemberDispatchProxy.Create<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IReportManager>(new ReportManagerTarget(m_client)));
                }
            }
        }

        Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IReportManager m_reportManager;

        /// <summary>
        /// Sends the requests to the roles (see RequestManagerTarget).
        /// </summary>
        public IRequestManager RequestManager
        {
            get
            {
                lock (this)
                {
                    return m_requestManager ?? (m_requestManager = MemberDispatchProxy.Create<IRequestManager>(new RequestManagerTarget(m_client)));
                }
            }
        }

        IRequestManager m_requestManager;

        /// <summary>
        /// The directory client the proxy belongs to.
        /// </summary>
        public DirectoryClient Client => m_client;

        public IEntityManager EntityManager { get; }

        public IEventManager EventManager { get; }

        public Lantedor.Synergis.Common.Interfaces.Incident.IIncidentManager IncidentManager { get; }

        public string ApplicationName => m_client.ApplicationName;

        public IMacroManager MacroManager { get; }

        public ISecurityManager SecurityManager { get; }

        public ILogin Login { get; }

        public Guid ApplicationGuid => m_client.ApplicationGuid;

        public Guid CurrentUserGuid => m_client.CurrentUser?.Guid ?? Guid.Empty;

        public bool IsLoggedOn => m_client.IsLoggedOn;

        /// <summary>
        /// Whether the logged-on user (the directory's user, the only one it accepts) is an administrator: unless its
        /// User entity says administrator="false".
        /// </summary>
        public bool IsAdministrator => m_client.IsLoggedOn && (m_client.CurrentUser == null || !string.Equals(m_client.CurrentUser["administrator"], "false", StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Whether the directory is of an older version (its data file says backwardCompatible="true").
        /// </summary>
        public bool IsInBackwardCompatibilityMode => string.Equals((string)m_client.Directory.Document.Root.Attribute("backwardCompatible"), "true", StringComparison.OrdinalIgnoreCase);

        public event EventHandler<LoggedOnEventArgs> LoggedOn;

        public event EventHandler<LoggedOffEventArgs> LoggedOff;

        public event EventHandler<LoggedOnEventArgs> BeforeLoggedOn;

        public event EventHandler<LoggingOffEventArgs> LoggingOff;

        public event EventHandler<LogonStatusEventArgs> LogonStatus;

        /// <summary>
        /// Tells the proxy's users a step of a log-on (the directory service reports its log-ons here).
        /// </summary>
        internal void OnLogonStatus(LogonStatusEventArgs e)
        {
            LogonStatus?.Invoke(m_client.Proxy, e);
        }

        /// <summary>
        /// Whether the client hides the entities' names (the data file says obfuscateEntityNames="true").
        /// </summary>
        public bool ObfuscateEntityNames => string.Equals((string)m_client.Directory.Document.Root.Attribute("obfuscateEntityNames"), "true", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The visitors that are not entities of the directory (see VisitorManagerTarget).
        /// </summary>
        public IVisitorManager VisitorManager => MemberDispatchProxy.Create<IVisitorManager>(new VisitorManagerTarget(m_client));

        public ApplicationType ApplicationType => m_client.ApplicationType;

        public ISdkCertificateManager SdkCertificateManager { get; }

        public IFileCacheManager FileCacheManager { get; }

        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows.IAuditTrailsManager AuditTrailsManager { get; }

        /// <summary>
        /// Logs off on purpose (LoggingOff, then LoggedOff); true, as the in-process directory refuses no log-off.
        /// </summary>
        public bool LogOff()
        {
            if (m_client.IsLoggedOn)
            {
                LoggingOff?.Invoke(m_client.Proxy, new LoggingOffEventArgs());
                m_client.LogOff();
            }
            return true;
        }

        public void Shutdown(int timeout)
        {
            LogOff();
        }

        public void Dispose()
        {
            LogOff();
        }

        internal void OnLoggedOn(string user)
        {
            BeforeLoggedOn?.Invoke(m_client.Proxy, new LoggedOnEventArgs());
            LoggedOn?.Invoke(m_client.Proxy, new LoggedOnEventArgs());
        }

        internal void OnLoggedOff()
        {
            LoggedOff?.Invoke(m_client.Proxy, new LoggedOffEventArgs());
        }

        public List<EventTypeData> GetEntityReportedEvents(EntityType entityType)
        {
            return ReadEvents(e => string.Equals((string)e.Attribute("entityType"), entityType.ToString(), StringComparison.OrdinalIgnoreCase) && (string)e.Attribute("indirect") != "true");
        }

        public List<EventTypeData> GetIndirectSourceEvents(EntityType entityType)
        {
            return ReadEvents(e => string.Equals((string)e.Attribute("entityType"), entityType.ToString(), StringComparison.OrdinalIgnoreCase) && (string)e.Attribute("indirect") == "true");
        }

        public List<EventTypeData> GetRoleReportedEvents(Guid roleType)
        {
            return ReadEvents(e => (Guid?)e.Attribute("roleType") == roleType);
        }

        List<EventTypeData> ReadEvents(Func<XElement, bool> filter)
        {
            var result = new List<EventTypeData>();
            foreach (XElement element in m_client.Directory.Document.Root.Elements("events").Where(filter))
            {
                foreach (string name in ((string)element.Attribute("types") ?? string.Empty).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    result.Add(int.TryParse(name, NumberStyles.Integer, CultureInfo.InvariantCulture, out int id)
                        ? new EventTypeData(id)
                        : new EventTypeData((EventType)Enum.Parse(typeof(EventType), name, true)));
                }
            }
            return result;
        }
    }
}
