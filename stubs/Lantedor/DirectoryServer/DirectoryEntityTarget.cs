// Stand-in for the directory server's client entities (the directory server is not rebuilt here): answers the members
// of an entity interface (IBOEntity and the IBO* interfaces of the entity's type) from an entity of the in-process
// directory. The entity's members (its <member guid> elements) are its children; the entities that hold it are its
// parents, the partitions among them its partitions. Add<X>(guid)/Remove<X>(guid) add and remove children; any other
// property is the entity's attribute of that name (first letter in either case), read and written in the property's
// type; a property the entity has no attribute for has the type's empty value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.DirectoryServer
{
    public class DirectoryEntityTarget : IDynamicMembers, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.ICustomFieldEntity
    {
        readonly DirectoryClient m_client;

        public DirectoryEntityTarget(DirectoryClient client, DirectoryEntity entity)
        {
            m_client = client;
            Entity = entity;
        }

        public DirectoryEntity Entity { get; }

        /// <summary>
        /// The client of the directory the entity is read from.
        /// </summary>
        protected DirectoryClient Client => m_client;

        public Guid EntityGuid => Entity.Guid;

        public EntityType Type => ParseType(Entity.Type);

        public string Name
        {
            get { return Entity.Name; }
            set
            {
                Entity.Name = value ?? string.Empty;
                Entity.Element.SetAttributeValue("name", Entity.Name);
            }
        }

        public int LogicalId
        {
            get { return Entity.LogicalId ?? 0; }
            set
            {
                Entity.LogicalId = value;
                Entity.Element.SetAttributeValue("logicalId", value);
            }
        }

        public int? LogicalID => Entity.LogicalId;

        /// <summary>
        /// The roles that own the entity: the role its masterRole attribute names, of the external system type of that
        /// role's type (roleType attribute).
        /// </summary>
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.EntityOwners Owners
        {
            get
            {
                Guid.TryParse(Entity["masterRole"], out Guid masterRole);
                var owners = new Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.EntityOwners { MasterRole = masterRole };
                DirectoryEntity role = m_client.Directory.Find(masterRole);
                if (role != null)
                {
                    Guid.TryParse(role["roleType"], out Guid roleType);
                    owners.MasterRoleType = Lantedor.Sentinel.Common.Config.Define.RoleGuids.GetExternalSystemType(roleType);
                    owners.Add(masterRole, owners.MasterRoleType);
                }
                return owners;
            }
        }

        public bool IsBeingEdited => m_client.IsBeingEdited(Entity);

        /// <summary>
        /// Starts the edit of the entity: a rollback puts it back as it is now. False when it is already edited.
        /// </summary>
        public bool BeginEdit()
        {
            return m_client.BeginEdit(Entity);
        }

        public void EndEdit()
        {
            m_client.EndEdit(Entity);
        }

        /// <summary>
        /// Whether the logged-on user has the access to the entity (see SecurityManagerTarget).
        /// </summary>
        public bool LoggedOnUserHasAccess(EntityAccessLevel accessLevel)
        {
            return new SecurityManagerTarget(m_client).AreAccessLevelsOnLoggedOnUserSufficient(accessLevel, Entity.Guid);
        }

        /// <summary>
        /// The access point group (door, elevator, area...) that holds the access point: the first entity that holds it
        /// as a member, else none.
        /// </summary>
        public Guid GetParentAPG()
        {
            return Parents.FirstOrDefault();
        }

        /// <summary>
        /// What the server answers about itself (see ServerInformationServiceTarget).
        /// </summary>
        public Lantedor.Synergis.Common.Interfaces.Services.IServerInformationService GetServerInformationService()
        {
            return MemberDispatchProxy.Create<Lantedor.Synergis.Common.Interfaces.Services.IServerInformationService>(new ServerInformationServiceTarget(Entity));
        }

        /// <summary>
        /// The server's drives, as its information service gives them.
        /// </summary>
        public IAsyncResult BeginGetDrives(AsyncCallback callback, object state)
        {
            return new ServerInformationServiceTarget(Entity).BeginGetDrives(callback, state);
        }

        public IEnumerable<Lantedor.Synergis.Common.Interfaces.Services.DriveItemInfo> EndGetDrives(IAsyncResult asyncResult)
        {
            return new ServerInformationServiceTarget(Entity).EndGetDrives(asyncResult);
        }

        /// <summary>
        /// The ports configured on the server: the &lt;port number&gt; elements of the server and of the entities that run on it.
        /// </summary>
        public List<ushort> GetListOfConfiguredPorts()
        {
            return new[] { Entity.Guid }.Concat(GetServerReferences()).Select(m_client.Directory.Find).Where(e => e != null)
                .SelectMany(e => e.Element.Elements("port")).Select(port => (ushort)(int)port.Attribute("number")).ToList();
        }

        /// <summary>
        /// Keeps an agent's database configuration in its attributes "databaseInstance" and "databaseName".
        /// </summary>
        public void SetDatabaseConfiguration(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IDatabaseConfiguration databaseConfiguration)
        {
            Entity.Element.SetAttributeValue("databaseInstance", databaseConfiguration.DatabaseInstance);
            Entity.Element.SetAttributeValue("databaseName", databaseConfiguration.DatabaseName);
            m_client.OnEntityChanged(Entity, ValidFlags.Properties);
        }

        /// <summary>
        /// Binds an agent to the server it runs on: its attribute "currentServer" (the end point is not kept).
        /// </summary>
        public void SetServer(Guid serverGuid, string endPoint)
        {
            Entity.Element.SetAttributeValue("currentServer", serverGuid);
            m_client.OnEntityChanged(Entity, ValidFlags.Properties);
        }

        public string DebugDisplay => string.Format(CultureInfo.InvariantCulture, "{0} ({1} {2})", Entity.Name, Entity.Type, Entity.Guid);

        /// <summary>
        /// Whether the logged-on user holds the privilege in this partition: it is granted to the user, or the partition
        /// grants it to the users among its members.
        /// </summary>
        public bool LoggedOnUserHasPrivilege(Privilege privilege)
        {
            var security = new SecurityManagerTarget(m_client);
            return security.GetPrivilegeInfo(privilege.Id).IsGranted || security.GetAllPartitions(privilege.Id).Contains(Entity.Guid);
        }

        /// <summary>
        /// What the rights of a user say of the privilege in this partition.
        /// </summary>
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.PrivilegeInfo UserHasEntityPrivilege(Guid user, Guid privilege)
        {
            var security = new SecurityManagerTarget(m_client);
            bool granted = security.IsPrivilegeGranted(privilege, user, Entity.Guid)
                || (user == m_client.Proxy.CurrentUserGuid && security.GetAllPartitions(privilege).Contains(Entity.Guid));
            return new Lantedor.Synergis.Common.Interfaces.DatastoreProxy.PrivilegeInfo(granted, !granted);
        }

        /// <summary>
        /// The entity's custom field values are kept under its own guid.
        /// </summary>
        public Guid CustomFieldProviderGuid => Entity.Guid;

        /// <summary>
        /// The value of a custom field of the entity (its &lt;customFieldValue guid type&gt; element), or null when it has none.
        /// </summary>
        public object GetCustomFieldValue(Guid customFieldGuid)
        {
            XElement element = FindCustomFieldValue(customFieldGuid);
            if (element == null)
            {
                return null;
            }
            Type type = System.Type.GetType((string)element.Attribute("type"), false) ?? typeof(string);
            return TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, element.Value);
        }

        public void SetCustomFieldValue(Guid customFieldGuid, object value)
        {
            FindCustomFieldValue(customFieldGuid)?.Remove();
            if (value != null)
            {
                Entity.Element.Add(new XElement("customFieldValue", new XAttribute("guid", customFieldGuid), new XAttribute("type", value.GetType().FullName),
                    TypeDescriptor.GetConverter(value.GetType()).ConvertToString(null, CultureInfo.InvariantCulture, value)));
            }
            m_client.OnEntityChanged(Entity, ValidFlags.Customs);
        }

        public void SetCustomFieldImageValue(Guid customFieldGuid, Guid imageGuid)
        {
            SetCustomFieldValue(customFieldGuid, imageGuid);
        }

        /// <summary>
        /// The actions configured on the entity's events (its &lt;eventToAction&gt; elements); false when it has none.
        /// </summary>
        public bool GetEvent2Action(out System.Collections.ObjectModel.Collection<Lantedor.Sentinel.Common.Interfaces.IActionEventInfo> actions)
        {
            actions = new System.Collections.ObjectModel.Collection<Lantedor.Sentinel.Common.Interfaces.IActionEventInfo>(
                Entity.Element.Elements("eventToAction").Select(e => (Lantedor.Sentinel.Common.Interfaces.IActionEventInfo)new ActionEventInfo(e)).ToList());
            return actions.Count > 0;
        }

        public bool RemoveEvent2Action(int id)
        {
            XElement element = Entity.Element.Elements("eventToAction").FirstOrDefault(e => (int)e.Attribute("id") == id);
            if (element == null)
            {
                return false;
            }
            element.Remove();
            m_client.OnEntityChanged(Entity, ValidFlags.Event2Actions);
            return true;
        }

        XElement FindCustomFieldValue(Guid customFieldGuid)
        {
            return Entity.Element.Elements("customFieldValue").FirstOrDefault(e => (Guid)e.Attribute("guid") == customFieldGuid);
        }

        public List<Guid> Children => Entity.Members;

        public List<Guid> Members => Entity.Members;

        public List<Guid> HierarchicalChildren => Entity.Members;

        public List<Guid> Parents => m_client.Directory.Entities.Where(e => e.Members.Contains(Entity.Guid)).Select(e => e.Guid).ToList();

        public List<Guid> HierarchicalParents => Parents;

        public List<Guid> Partitions => m_client.Directory.Entities.Where(e => ParseType(e.Type) == EntityType.Partition && e.Members.Contains(Entity.Guid)).Select(e => e.Guid).ToList();

        public bool AddChild(Guid child)
        {
            if (Entity.Members.Contains(child))
            {
                return false;
            }
            Entity.Members.Add(child);
            Entity.Element.Add(new XElement("member", new XAttribute("guid", child)));
            m_client.OnEntityChanged(Entity, ValidFlags.Children);
            return true;
        }

        public bool RemoveChild(Guid child)
        {
            if (!Entity.Members.Remove(child))
            {
                return false;
            }
            Entity.Element.Elements("member").Where(m => (Guid)m.Attribute("guid") == child).Remove();
            m_client.OnEntityChanged(Entity, ValidFlags.Children);
            return true;
        }

        public bool GetAllParents(ref List<Guid> parents, bool recursive)
        {
            var found = new List<Guid>();
            var pending = new Queue<Guid>(new[] { Entity.Guid });
            while (pending.Count > 0)
            {
                Guid current = pending.Dequeue();
                foreach (DirectoryEntity parent in m_client.Directory.Entities.Where(e => e.Members.Contains(current)))
                {
                    if (!found.Contains(parent.Guid))
                    {
                        found.Add(parent.Guid);
                        if (recursive)
                        {
                            pending.Enqueue(parent.Guid);
                        }
                    }
                }
            }
            List<Guid> result = parents ?? new List<Guid>();
            result.AddRange(found.Where(g => !result.Contains(g)));
            parents = result;
            return found.Count > 0;
        }

        public void GetAllChildren(ICollection<Guid> children, bool recursive)
        {
            var pending = new Queue<DirectoryEntity>(new[] { Entity });
            while (pending.Count > 0)
            {
                foreach (Guid child in pending.Dequeue().Members)
                {
                    if (!children.Contains(child))
                    {
                        children.Add(child);
                        DirectoryEntity entity = m_client.Directory.Find(child);
                        if (recursive && entity != null)
                        {
                            pending.Enqueue(entity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Carries out an action sent to the entity (see LprActions).
        /// </summary>
        public void SendAction(Lantedor.Synergis.Routables.Actions.RoutableAction action)
        {
            LprActions.Apply(m_client.Directory, action);
        }

        /// <summary>
        /// Tells the client's users that the entity changed.
        /// </summary>
        protected void OnChanged(ValidFlags flags)
        {
            m_client.OnEntityChanged(Entity, flags);
        }

        /// <summary>
        /// The objects placed on a map: its mapObject elements.
        /// </summary>
        public List<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IMapObject> MapObjects =>
            Entity.Element.Elements("mapObject").Select(e => (Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IMapObject)new DirectoryMapObject(Entity.Guid, e)).ToList();

        /// <summary>
        /// The streams of a camera: its stream elements (type: a StreamingType name or guid, mode and address), the same for
        /// every network.
        /// </summary>
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.CameraStreams GetStreams(Guid networkId)
        {
            var streams = new Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.CameraStreams();
            foreach (XElement stream in Entity.Element.Elements("stream"))
            {
                string type = (string)stream.Attribute("type");
                Guid typeId;
                if (!Guid.TryParse(type, out typeId))
                {
                    typeId = (Guid)(typeof(Lantedor.Sentinel.Common.Config.Enumerations.StreamingType).GetField(type)?.GetValue(null) ?? Guid.Empty);
                }
                streams.Add(typeId,
                    (StreamingMode)Enum.Parse(typeof(StreamingMode), (string)stream.Attribute("mode"), true),
                    (string)stream.Attribute("address"));
            }
            return streams;
        }

        /// <summary>
        /// Whether the entity may be deleted: unless its attribute "deletable" is false.
        /// </summary>
        public bool IsDeletable => !string.Equals(Entity["deletable"], "false", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The name a deletion shows: the entity's name.
        /// </summary>
        public string DeleteDisplayName => Entity.Name;

        /// <summary>
        /// Whether the entity (a custom entity) has the capabilities its attribute "capabilities" names.
        /// </summary>
        public bool HasCapabilities(Lantedor.Synergis.Common.Config.CustomEntityTypeCapabilities capabilities)
        {
            string names = Entity["capabilities"];
            var own = string.IsNullOrEmpty(names) ? Lantedor.Synergis.Common.Config.CustomEntityTypeCapabilities.None
                : (Lantedor.Synergis.Common.Config.CustomEntityTypeCapabilities)Enum.Parse(typeof(Lantedor.Synergis.Common.Config.CustomEntityTypeCapabilities), names, true);
            return (own & capabilities) == capabilities;
        }

        /// <summary>
        /// The entities (a server's roles) whose attribute "currentServer" names this entity.
        /// </summary>
        public List<Guid> GetServerReferences()
        {
            return m_client.Directory.Entities.Where(e => (Guid?)e.Element.Attribute("currentServer") == Entity.Guid).Select(e => e.Guid).ToList();
        }

        public override string ToString()
        {
            return Entity.Type + " " + Entity.Name + " (" + Entity.Guid + ")";
        }

        /// <summary>
        /// The partitions among the entity's members (a partition's sub-partitions).
        /// </summary>
        public List<Guid> ChildPartitions => Entity.Members.Where(member => m_client.Directory.Find(member) is DirectoryEntity child && ParseType(child.Type) == EntityType.Partition).ToList();

        /// <summary>
        /// Whether a user (or user group) reaches the entity (a partition): it is a member of it, or a member of a user
        /// group that is.
        /// </summary>
        public bool IsAccessibleFrom(Guid privilegedEntity)
        {
            return GetAccessGroups(privilegedEntity).Any() || Entity.Members.Contains(privilegedEntity);
        }

        /// <summary>
        /// The access a user (or user group) has on the entity (a partition): given directly by membership, else through
        /// the user groups that hold it and are members of the partition. Only a direct access can be changed here.
        /// </summary>
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.PartitionAccessInfo GetPartitionInfoForUser(Guid privilegedEntity)
        {
            List<Guid> groups = GetAccessGroups(privilegedEntity).ToList();
            bool direct = Entity.Members.Contains(privilegedEntity);
            return new Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.PartitionAccessInfo(direct || groups.Count > 0, groups.Count == 0, false, groups);
        }

        /// <summary>
        /// Gives a user (or user group) access to the entity (a partition) by making it a member.
        /// </summary>
        public bool AddUserAccess(Guid privilegedEntity)
        {
            return AddChild(privilegedEntity);
        }

        /// <summary>
        /// Takes the direct access of a user (or user group) to the entity (a partition).
        /// </summary>
        public bool RemoveUserAccess(Guid privilegedEntity)
        {
            return RemoveChild(privilegedEntity);
        }

        /// <summary>
        /// Overrides (or stops overriding) the shared mode of the entity, kept in its attribute "sharedOverride".
        /// </summary>
        public void SetSharedOverrideMode(bool sharedOverride)
        {
            Entity.Element.SetAttributeValue("sharedOverride", sharedOverride ? "true" : "false");
            m_client.OnEntityChanged(Entity, ValidFlags.Properties);
        }

        /// <summary>
        /// The in-process directory is the entity's only host: synchronizing reloads nothing but tells the clients that
        /// the entity's properties are current again.
        /// </summary>
        public void SynchronizeFromHost()
        {
            m_client.OnEntityChanged(Entity, ValidFlags.Properties);
        }

        /// <summary>
        /// The user groups that hold the privileged entity (directly or through other groups) and are members of the entity.
        /// </summary>
        private IEnumerable<Guid> GetAccessGroups(Guid privilegedEntity)
        {
            var seen = new HashSet<Guid>();
            var pending = new Queue<Guid>();
            pending.Enqueue(privilegedEntity);
            while (pending.Count > 0)
            {
                Guid current = pending.Dequeue();
                foreach (DirectoryEntity group in m_client.Directory.OfType(EntityType.UserGroup.ToString()).Where(g => g.Members.Contains(current)))
                {
                    if (seen.Add(group.Guid))
                    {
                        if (Entity.Members.Contains(group.Guid))
                        {
                            yield return group.Guid;
                        }
                        pending.Enqueue(group.Guid);
                    }
                }
            }
        }

        public bool TryInvoke(MethodInfo method, object[] args, out object result)
        {
            string name = method.Name;
            result = null;
            if ((name.StartsWith("Add") || name.StartsWith("Remove")) && args.Length == 1 && args[0] is Guid && method.ReturnType == typeof(bool))
            {
                result = name.StartsWith("Add") ? AddChild((Guid)args[0]) : RemoveChild((Guid)args[0]);
                return true;
            }
            if (name.StartsWith("get_") && args.Length == 0)
            {
                result = ReadAttribute(name.Substring(4), method.ReturnType);
                return true;
            }
            if (name.StartsWith("set_") && args.Length == 1)
            {
                WriteAttribute(name.Substring(4), args[0]);
                return true;
            }
            return false;
        }

        object ReadAttribute(string property, Type type)
        {
            XAttribute attribute = FindAttribute(property);
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (attribute != null)
            {
                if (underlying == typeof(TimeZoneInfo))
                {
                    return TimeZoneInfo.FindSystemTimeZoneById(attribute.Value);
                }
                if (underlying.IsEnum)
                {
                    return Enum.Parse(underlying, attribute.Value, true);
                }
                TypeConverter converter = TypeDescriptor.GetConverter(underlying);
                if (converter.CanConvertFrom(typeof(string)))
                {
                    return converter.ConvertFromString(null, CultureInfo.InvariantCulture, attribute.Value);
                }
            }
            return EmptyValue(type);
        }

        void WriteAttribute(string property, object value)
        {
            XAttribute attribute = FindAttribute(property);
            string name = attribute != null ? attribute.Name.LocalName : char.ToLowerInvariant(property[0]) + property.Substring(1);
            string text = value == null ? null : value is TimeZoneInfo ? ((TimeZoneInfo)value).Id : Convert.ToString(value, CultureInfo.InvariantCulture);
            Entity.Element.SetAttributeValue(name, text);
            m_client.OnEntityChanged(Entity, ValidFlags.Properties);
        }

        XAttribute FindAttribute(string property)
        {
            return Entity.Element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, property, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The value of a property the entity gives nothing for: an empty list for a list, a new object for a class with
        /// a parameterless constructor, else the type's default.
        /// </summary>
        static object EmptyValue(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(IList<>) || type.GetGenericTypeDefinition() == typeof(List<>)
                || type.GetGenericTypeDefinition() == typeof(ICollection<>) || type.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
            {
                return Activator.CreateInstance(typeof(List<>).MakeGenericType(type.GetGenericArguments()));
            }
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            if (type.IsClass && !type.IsAbstract && type.GetConstructor(System.Type.EmptyTypes) != null && typeof(IEnumerable).IsAssignableFrom(type) == false)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        internal static Lantedor.Synergis.Common.Enumerations.EntityType ParseType(string type)
        {
            return Enum.TryParse(type, true, out Lantedor.Synergis.Common.Enumerations.EntityType result) ? result : Lantedor.Synergis.Common.Enumerations.EntityType.Unknown;
        }
    }
}
