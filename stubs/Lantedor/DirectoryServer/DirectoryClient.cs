// Stand-in for the directory client (the directory server is not rebuilt here): the client of the in-process
// directory. Proxy is the datastore proxy the client code reads entities, logs on and checks privileges through; a
// log-on is accepted only for the user and password of the directory's data file. Entities are answered by
// DirectoryEntityTarget as the IBO* interface named after their type (IBOCamera for a Camera...), else as IBOEntity.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.DirectoryServer
{
    public sealed class DirectoryClient
    {
        readonly Dictionary<Guid, object> m_entities = new Dictionary<Guid, object>();
        readonly Dictionary<Guid, System.Xml.Linq.XElement> m_editedEntities = new Dictionary<Guid, System.Xml.Linq.XElement>();
        readonly DatastoreProxyTarget m_proxyTarget;

        public DirectoryClient(InProcessDirectory directory)
        {
            Directory = directory ?? throw new ArgumentNullException(nameof(directory));
            ApplicationGuid = Guid.NewGuid();
            m_proxyTarget = new DatastoreProxyTarget(this);
            Proxy = MemberDispatchProxy.Create<IDatastoreProxy>(m_proxyTarget);
            directory.EventRaised += (entity, eventType) => OnEntityChanged(entity, ValidFlags.State);
        }

        public InProcessDirectory Directory { get; }

        /// <summary>
        /// The datastore proxy of this client.
        /// </summary>
        public IDatastoreProxy Proxy { get; }

        public Guid ApplicationGuid { get; set; }

        /// <summary>
        /// The name of the application the client is (the program's name unless set).
        /// </summary>
        public string ApplicationName { get; set; } = AppDomain.CurrentDomain.FriendlyName;

        /// <summary>
        /// The kind of application the client is.
        /// </summary>
        public ApplicationType ApplicationType { get; set; }

        public bool IsLoggedOn { get; private set; }

        /// <summary>
        /// The user entity of the logged-on user (a User entity of the directory with the user's name), or null.
        /// </summary>
        public DirectoryEntity CurrentUser { get; private set; }

        /// <summary>
        /// Logs on; false (and no log-on) unless the user and password are the directory's.
        /// </summary>
        public bool LogOn(string user, string password)
        {
            if (IsLoggedOn || !Directory.IsValidLogon(user, password))
            {
                return false;
            }
            IsLoggedOn = true;
            CurrentUser = Directory.OfType(EntityType.User.ToString()).FirstOrDefault(e => string.Equals(e.Name, user, StringComparison.OrdinalIgnoreCase));
            m_proxyTarget.OnLoggedOn(user);
            return true;
        }

        public void LogOff()
        {
            if (IsLoggedOn)
            {
                IsLoggedOn = false;
                CurrentUser = null;
                m_proxyTarget.OnLoggedOff();
            }
        }

        /// <summary>
        /// The client object of an entity of the directory (the same object each time), or null for no entity.
        /// </summary>
        public object GetEntity(DirectoryEntity entity)
        {
            if (entity == null)
            {
                return null;
            }
            lock (m_entities)
            {
                if (!m_entities.TryGetValue(entity.Guid, out object result))
                {
                    DirectoryEntityTarget target = string.Equals(entity.Type, EntityType.SystemConfiguration.ToString(), StringComparison.OrdinalIgnoreCase)
                        ? new SystemConfigurationTarget(this, entity)
                        : string.Equals(entity.Type, EntityType.Monitor.ToString(), StringComparison.OrdinalIgnoreCase)
                        ? new MonitorTarget(this, entity)
                        : string.Equals(entity.Type, EntityType.User.ToString(), StringComparison.OrdinalIgnoreCase)
                        ? new UserTarget(this, entity)
                        : string.Equals(entity.Type, EntityType.LprMlpiRule.ToString(), StringComparison.OrdinalIgnoreCase)
                        ? new LprMlpiRuleTarget(this, entity)
                        : new DirectoryEntityTarget(this, entity);
                    result = MemberDispatchProxy.Create(GetEntityInterface(entity.Type), target, type => type == typeof(Lantedor.Sentinel.DSProxy.BO.TBOEntity));
                    m_entities.Add(entity.Guid, result);
                }
                return result;
            }
        }

        /// <summary>
        /// Starts the edit of an entity: what it holds now is what a rollback puts back. False when it is already edited.
        /// </summary>
        internal bool BeginEdit(DirectoryEntity entity)
        {
            lock (m_editedEntities)
            {
                if (m_editedEntities.ContainsKey(entity.Guid))
                {
                    return false;
                }
                m_editedEntities.Add(entity.Guid, new System.Xml.Linq.XElement(entity.Element));
                return true;
            }
        }

        internal void EndEdit(DirectoryEntity entity)
        {
            lock (m_editedEntities)
            {
                m_editedEntities.Remove(entity.Guid);
            }
        }

        internal bool IsBeingEdited(DirectoryEntity entity)
        {
            lock (m_editedEntities)
            {
                return m_editedEntities.ContainsKey(entity.Guid);
            }
        }

        /// <summary>
        /// Puts the entities being edited back as they were when their edit began or was last saved; false when no
        /// entity is being edited.
        /// </summary>
        internal bool RollbackEdits()
        {
            List<KeyValuePair<Guid, System.Xml.Linq.XElement>> edits;
            lock (m_editedEntities)
            {
                edits = m_editedEntities.ToList();
            }
            foreach (KeyValuePair<Guid, System.Xml.Linq.XElement> edit in edits)
            {
                DirectoryEntity entity = Directory.Find(edit.Key);
                if (entity != null)
                {
                    entity.Restore(edit.Value);
                    OnEntityChanged(entity, ValidFlags.Properties);
                }
            }
            return edits.Count > 0;
        }

        /// <summary>
        /// The entities being edited were saved: what they hold now is what a rollback puts back.
        /// </summary>
        internal void SaveEdits()
        {
            lock (m_editedEntities)
            {
                foreach (Guid guid in m_editedEntities.Keys.ToList())
                {
                    DirectoryEntity entity = Directory.Find(guid);
                    if (entity != null)
                    {
                        m_editedEntities[guid] = new System.Xml.Linq.XElement(entity.Element);
                    }
                }
            }
        }

        internal void Forget(Guid entity)
        {
            lock (m_entities)
            {
                m_entities.Remove(entity);
            }
        }

        internal void OnEntityChanged(DirectoryEntity entity, ValidFlags flags)
        {
            m_proxyTarget.EntityManagerTarget.OnEntityInvalidated(entity, flags);
        }

        /// <summary>
        /// The IBO* interface named after an entity type (IBOCamera for Camera), or IBOEntity.
        /// </summary>
        static Type GetEntityInterface(string entityType)
        {
            Type type = typeof(IBOEntity).Assembly.GetType(typeof(IBOEntity).Namespace + ".IBO" + entityType, false, true);
            type = type != null && type.IsInterface && typeof(IBOEntity).IsAssignableFrom(type) ? type : null;
            return type ?? typeof(IBOEntity);
        }
    }
}
