// Stand-in for the directory client (the framework assembly is not here; the directory server is not rebuilt): the proxy
// through which the client code reads entities, logs on and checks privileges. DatastoreProxy answers it from the
// in-process directory (stubs/Lantedor/DirectoryServer).
// TDSProxy (Sentinel/DSProxy/TDSProxy.cs) implements this interface over the in-process directory's proxy: a member added
// here is added there too.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface IDatastoreProxy : IDisposable, Lantedor.Sentinel.DSProxy.ITodoRemoveFromProxy
    {
        IEntityManager EntityManager { get; }

        /// <summary>
        /// Sends events and actions to the directory.
        /// </summary>
        IEventManager EventManager { get; }

        Guid CurrentUserGuid { get; }

        Guid ApplicationGuid { get; }

        /// <summary>The name of the application that logs on with the proxy.</summary>
        string ApplicationName { get; }

        bool IsAdministrator { get; }

        /// <summary>Whether the proxy is logged on to the directory.</summary>
        bool IsLoggedOn { get; }

        event EventHandler<LoggedOnEventArgs> LoggedOn;

        event EventHandler<LoggedOffEventArgs> LoggedOff;

        /// <summary>Raised when a log-on succeeded, before LoggedOn.</summary>
        event EventHandler<LoggedOnEventArgs> BeforeLoggedOn;

        /// <summary>Raised when the proxy logs off on purpose, before LoggedOff.</summary>
        event EventHandler<LoggingOffEventArgs> LoggingOff;

        /// <summary>Raised at each step of a log-on to a directory server (the server, its port and the outcome).</summary>
        event EventHandler<LogonStatusEventArgs> LogonStatus;

        /// <summary>The kind of application that connects through the proxy.</summary>
        Lantedor.Synergis.Common.Enumerations.ApplicationType ApplicationType { get; }

        /// <summary>The SDK certificates of the plug-ins that connect through the proxy.</summary>
        ISdkCertificateManager SdkCertificateManager { get; }

        /// <summary>The formatters of the audit trails.</summary>
        Workflows.IAuditTrailsManager AuditTrailsManager { get; }

        /// <summary>Logs off; false when the log-off was refused.</summary>
        bool LogOff();

        /// <summary>Logs off and ends the proxy's work, waiting at most the timeout (in milliseconds).</summary>
        void Shutdown(int timeout);

        IVisitorManager VisitorManager { get; }

        ILogin Login { get; }

        Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims.ISecurityTokenManager SecurityTokenManager { get; }

        INetworkManager NetworkManager { get; }

        /// <summary>
        /// The service domain the proxy runs in, or null outside one.
        /// </summary>
        Lantedor.ServiceModel.IServiceDomain CurrentServiceDomain { get; }

        IFileCacheManager FileCacheManager { get; }

        ISecurityManager SecurityManager { get; }

        /// <summary>Whether the proxy talks to a directory of an older version, whose entities this client cannot edit.</summary>
        bool IsInBackwardCompatibilityMode { get; }

        /// <summary>
        /// Whether the user interface hides the names of the entities.
        /// </summary>
        bool ObfuscateEntityNames { get; }

        /// <summary>
        /// The certificates of the system's servers.
        /// </summary>
        IWFCertificate WFCertificate { get; }

        /// <summary>The event types that entities of a type report.</summary>
        System.Collections.Generic.List<Lantedor.Synergis.Common.Config.EventTypeData> GetEntityReportedEvents(Lantedor.Synergis.Common.Enumerations.EntityType entityType);

        /// <summary>The event types that entities of a type report for the sources below them.</summary>
        System.Collections.Generic.List<Lantedor.Synergis.Common.Config.EventTypeData> GetIndirectSourceEvents(Lantedor.Synergis.Common.Enumerations.EntityType entityType);

        /// <summary>The event types that roles of a role type report.</summary>
        System.Collections.Generic.List<Lantedor.Synergis.Common.Config.EventTypeData> GetRoleReportedEvents(Guid roleType);

        /// <summary>
        /// Runs the system's macros.
        /// </summary>
        IMacroManager MacroManager { get; }

        /// <summary>Makes, saves and finds the incidents.</summary>
        Lantedor.Synergis.Common.Interfaces.Incident.IIncidentManager IncidentManager { get; }

        /// <summary>
        /// Runs the report queries.
        /// </summary>
        IReportManager ReportManager { get; }

        /// <summary>
        /// Sends requests to the roles and applications of the system.
        /// </summary>
        IRequestManager RequestManager { get; }
    }
}
