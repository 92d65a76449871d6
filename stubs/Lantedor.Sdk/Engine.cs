// Stand-in for the directory server's client API (not available here): the engine that logs on to the directory,
// reads its entities and raises its events. It works over the in-process directory (Lantedor.DirectoryServer):
// a logon is accepted only for the data file's user and password. Events are raised later, through the
// synchronization context of the thread that created the engine (the UI thread of a Windows Forms program), or on a
// pool thread when there is none.
using System;
using System.Threading;
using Lantedor.DirectoryServer;
using Lantedor.Sdk.Entities;

namespace Lantedor.Sdk
{
    public class Engine : IEngine
    {
        readonly SynchronizationContext m_context;

        InProcessDirectory m_directory;

        public Engine()
        {
            m_context = SynchronizationContext.Current;
            ReportManager = new ReportManager(this);
            ActionManager = new ActionManager(this);
            AlarmManager = new AlarmManager(this);
        }

        /// <summary>
        /// An engine over the connection of a client's datastore proxy: it is logged on while the proxy is.
        /// </summary>
        public Engine(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy)
            : this()
        {
            DirectoryClient client = proxy is Lantedor.Sentinel.DSProxy.TDSProxy tdsProxy
                ? tdsProxy.Client
                : (MemberDispatchProxy.GetTarget(proxy) as DatastoreProxyTarget)?.Client;
            if (client == null)
            {
                throw new ArgumentException("The proxy is not a client of the in-process directory.", nameof(proxy));
            }
            proxy.LoggedOn += (sender, e) => OnProxyLoggedOn(client);
            proxy.LoggedOff += (sender, e) => LogOff();
            if (client.IsLoggedOn)
            {
                OnProxyLoggedOn(client);
            }
        }

        public bool ViewLocalUpdatesAsRemote { get; set; }

        public event EventHandler<LoggedOnEventArgs> LoggedOn;

        public event EventHandler<LogonFailedEventArgs> LogonFailed;

        public event EventHandler<EventReceivedEventArgs> EventReceived;

        public event EventHandler<ActionReceivedEventArgs> ActionReceived;

        /// <summary>
        /// Raised when a handler of one of the engine's events throws.
        /// </summary>
        public event UnhandledExceptionEventHandler UnhandledException;

        public bool IsConnected { get; private set; }

        public ReportManager ReportManager { get; }

        public ActionManager ActionManager { get; }

        public AlarmManager AlarmManager { get; }

        /// <summary>
        /// The directory this engine is logged on to.
        /// </summary>
        internal InProcessDirectory Directory
        {
            get
            {
                if (!IsConnected)
                {
                    throw new InvalidOperationException("The engine is not logged on.");
                }
                return m_directory;
            }
        }

        /// <summary>
        /// Starts a logon; LoggedOn or LogonFailed tells the result.
        /// </summary>
        public void BeginLogOn(string server, string username, string password)
        {
            InProcessDirectory directory;
            try
            {
                directory = InProcessDirectory.Default;
            }
            catch (Exception ex)
            {
                Raise(LogonFailed, new LogonFailedEventArgs(string.Format("The directory on {0} cannot be reached: {1}", server, ex.Message)));
                return;
            }
            if (!directory.IsValidLogon(username, password))
            {
                Raise(LogonFailed, new LogonFailedEventArgs(string.Format("Logon to {0} refused: invalid user name or password.", server)));
                return;
            }
            m_directory = directory;
            m_directory.EventRaised += OnDirectoryEventRaised;
            IsConnected = true;
            Raise(LoggedOn, new LoggedOnEventArgs(server, username));
        }

        public void LogOff()
        {
            if (m_directory != null)
            {
                m_directory.EventRaised -= OnDirectoryEventRaised;
            }
            IsConnected = false;
        }

        /// <summary>
        /// The entity of that guid, or null when there is none or the engine is not logged on.
        /// </summary>
        public Entity GetEntity(Guid guid)
        {
            return IsConnected ? Entity.Create(m_directory.Find(guid)) : null;
        }

        /// <summary>
        /// The entity of that type and logical id, or null when there is none or the engine is not logged on.
        /// </summary>
        public Entity GetEntity(EntityType type, int logicalId)
        {
            if (!IsConnected)
            {
                return null;
            }
            foreach (DirectoryEntity entity in m_directory.OfType(type.ToString()))
            {
                if (entity.LogicalId == logicalId)
                {
                    return Entity.Create(entity);
                }
            }
            return null;
        }

        void OnProxyLoggedOn(DirectoryClient client)
        {
            m_directory = client.Directory;
            m_directory.EventRaised += OnDirectoryEventRaised;
            IsConnected = true;
            Raise(LoggedOn, new LoggedOnEventArgs(Environment.MachineName, client.CurrentUser?.Name ?? client.Directory.User));
        }

        void OnDirectoryEventRaised(DirectoryEntity entity, string eventType)
        {
            EventType type;
            if (Enum.TryParse(eventType, out type))
            {
                Raise(EventReceived, new EventReceivedEventArgs(entity.Guid, type, DateTime.Now));
            }
        }

        void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler == null)
            {
                return;
            }
            SendOrPostCallback callback = state =>
            {
                try
                {
                    handler(this, args);
                }
                catch (Exception ex)
                {
                    UnhandledExceptionEventHandler unhandled = UnhandledException;
                    if (unhandled == null)
                    {
                        throw;
                    }
                    unhandled(this, new UnhandledExceptionEventArgs(ex, false));
                }
            };
            if (m_context != null)
            {
                m_context.Post(callback, null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => callback(state));
            }
        }
    }
}
