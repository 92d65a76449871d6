// Stand-in for the directory client's proxy class (the framework assembly is not here; the directory server is not
// rebuilt): the full client of a directory server, with its workflows, over the in-process directory
// (stubs/Lantedor/DirectoryServer, its data file named by LANTEDOR_DIRECTORY, else directory.xml beside the program).
// Every member of IDatastoreProxy is answered by the directory client's proxy; a log-on is accepted only for the data
// file's user and password. A macro runs through the proxy's macro manager (its execution context is not kept).
using System;
using System.Collections.Generic;
using Lantedor.DirectoryServer;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Macro;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Sentinel.DSProxy
{
    public class TDSProxy : IDatastoreProxy, IWFMacro
    {
        readonly IDatastoreProxy m_proxy;

        public TDSProxy(Guid applicationGuid, string applicationName, ApplicationType applicationType)
        {
            Client = new DirectoryClient(InProcessDirectory.Default) { ApplicationGuid = applicationGuid, ApplicationType = applicationType };
            ApplicationName = applicationName;
            Client.ApplicationName = applicationName;
            m_proxy = Client.Proxy;
        }

        public virtual IWFMacro WFMacro => this;

        /// <summary>
        /// The client of the in-process directory.
        /// </summary>
        public DirectoryClient Client { get; }

        public string ApplicationName { get; }

        /// <summary>
        /// Logs on to the directory; false when the user or the password is not the directory's.
        /// </summary>
        public bool LogOn(string username, string password)
        {
            return Client.LogOn(username, password);
        }

        IAsyncResult IWFMacro.BeginExecuteMacro(Guid macro, ExecutionContext context)
        {
            return MacroManager.BeginExecuteMacro(macro);
        }

        public IEntityManager EntityManager => m_proxy.EntityManager;

        public IEventManager EventManager => m_proxy.EventManager;

        public Guid CurrentUserGuid => m_proxy.CurrentUserGuid;

        public Guid ApplicationGuid => m_proxy.ApplicationGuid;

        public bool IsAdministrator => m_proxy.IsAdministrator;

        public bool IsLoggedOn => m_proxy.IsLoggedOn;

        public event EventHandler<LoggedOnEventArgs> LoggedOn
        {
            add { m_proxy.LoggedOn += value; }
            remove { m_proxy.LoggedOn -= value; }
        }

        public event EventHandler<LoggedOffEventArgs> LoggedOff
        {
            add { m_proxy.LoggedOff += value; }
            remove { m_proxy.LoggedOff -= value; }
        }

        public event EventHandler<LoggedOnEventArgs> BeforeLoggedOn
        {
            add { m_proxy.BeforeLoggedOn += value; }
            remove { m_proxy.BeforeLoggedOn -= value; }
        }

        public event EventHandler<LoggingOffEventArgs> LoggingOff
        {
            add { m_proxy.LoggingOff += value; }
            remove { m_proxy.LoggingOff -= value; }
        }

        public event EventHandler<LogonStatusEventArgs> LogonStatus
        {
            add { m_proxy.LogonStatus += value; }
            remove { m_proxy.LogonStatus -= value; }
        }

        public ApplicationType ApplicationType => m_proxy.ApplicationType;

        public ISdkCertificateManager SdkCertificateManager => m_proxy.SdkCertificateManager;

        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows.IAuditTrailsManager AuditTrailsManager => m_proxy.AuditTrailsManager;

        public IVisitorManager VisitorManager => m_proxy.VisitorManager;

        public ILogin Login => m_proxy.Login;

        public Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims.ISecurityTokenManager SecurityTokenManager => m_proxy.SecurityTokenManager;

        public INetworkManager NetworkManager => m_proxy.NetworkManager;

        public Lantedor.ServiceModel.IServiceDomain CurrentServiceDomain => m_proxy.CurrentServiceDomain;

        public IFileCacheManager FileCacheManager => m_proxy.FileCacheManager;

        public ISecurityManager SecurityManager => m_proxy.SecurityManager;

        public bool IsInBackwardCompatibilityMode => m_proxy.IsInBackwardCompatibilityMode;

        public bool ObfuscateEntityNames => m_proxy.ObfuscateEntityNames;

        public IWFCertificate WFCertificate => m_proxy.WFCertificate;

        public IMacroManager MacroManager => m_proxy.MacroManager;

        public Lantedor.Synergis.Common.Interfaces.Incident.IIncidentManager IncidentManager => m_proxy.IncidentManager;

        public IReportManager ReportManager => m_proxy.ReportManager;

        public IRequestManager RequestManager => m_proxy.RequestManager;

        public List<EventTypeData> GetEntityReportedEvents(EntityType entityType)
        {
            return m_proxy.GetEntityReportedEvents(entityType);
        }

        public List<EventTypeData> GetIndirectSourceEvents(EntityType entityType)
        {
            return m_proxy.GetIndirectSourceEvents(entityType);
        }

        public List<EventTypeData> GetRoleReportedEvents(Guid roleType)
        {
            return m_proxy.GetRoleReportedEvents(roleType);
        }

        public bool LogOff()
        {
            return m_proxy.LogOff();
        }

        public void Shutdown(int timeout)
        {
            m_proxy.Shutdown(timeout);
        }

        public void Dispose()
        {
            m_proxy.Dispose();
        }
    }
}
