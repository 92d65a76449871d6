// Stand-in for the directory client (the directory server is not rebuilt here): answers the system configuration entity
// from its element of the directory's data file:
//   <entity type="SystemConfiguration" guid="00000000-0000-0000-0000-00000000000a" name="...">
//     <license szPackageName="..."/>                                   the system's licence (none: no licence)
//     <customEvent eventID="-1" eventName="..." supportedEntityType="Door"/>
//     <customField guid="..." fieldName="..." valueType="Int32" entityType="Camera"/>  (see CustomFieldTarget)
//     <customEntityType id="guid" name="..." capabilities="None"/>   a custom entity type (CustomEntityTypeCapabilities)
//     <configElement type="EventTypes" owner="guid" id="guid">text</configElement>
//     <updaterService lastConnectionTime="2024-01-01T00:00:00Z" connectionError="..."/>
//   </entity>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.DirectoryServer
{
    public sealed class SystemConfigurationTarget : DirectoryEntityTarget
    {
        public SystemConfigurationTarget(DirectoryClient client, DirectoryEntity entity)
            : base(client, entity)
        {
        }

        public ITLicenseInfo License
        {
            get
            {
                XElement license = Entity.Element.Element("license");
                return license == null ? null : MemberDispatchProxy.Create<ITLicenseInfo>(new ElementTarget(license));
            }
        }

        /// <summary>
        /// From the element &lt;updaterService lastConnectionTime="(UTC)" connectionError="..."/&gt;; never connected without it.
        /// </summary>
        public UpdaterServiceData UpdaterServiceData
        {
            get
            {
                XElement updater = Entity.Element.Element("updaterService");
                DateTime lastConnectionTime = updater == null || updater.Attribute("lastConnectionTime") == null
                    ? DateTime.MinValue
                    : DateTime.SpecifyKind((DateTime)updater.Attribute("lastConnectionTime"), DateTimeKind.Utc);
                return new UpdaterServiceData(lastConnectionTime, updater == null ? string.Empty : (string)updater.Attribute("connectionError") ?? string.Empty);
            }
        }

        /// <summary>
        /// The lines of the element &lt;configElement type="IncidentCategories"&gt; (one category a line).
        /// </summary>
        public List<string> GetIncidentCategories()
        {
            string categories = GetSystemConfigElement(SystemConfigurationType.IncidentCategories, Lantedor.Synergis.Common.Guids.SystemConfiguration);
            return (categories ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).Where(c => c.Length > 0).ToList();
        }

        public IList<ICustomEvent> CustomEvents => Entity.Element.Elements("customEvent").Select(e => MemberDispatchProxy.Create<ICustomEvent>(new ElementTarget(e))).ToList();

        public IList<ICustomField> CustomFields => Entity.Element.Elements("customField").Select(e => MemberDispatchProxy.Create<ICustomField>(new CustomFieldTarget(e))).ToList();

        public IEnumerable<Lantedor.Synergis.Common.CustomEntityTypeDescriptor> ListCustomEntityTypeDescriptors()
        {
            return Entity.Element.Elements("customEntityType").Select(e => new Lantedor.Synergis.Common.CustomEntityTypeDescriptor((Guid)e.Attribute("id"), (string)e.Attribute("name") ?? string.Empty,
                e.Attribute("capabilities") == null ? CustomEntityTypeCapabilities.None : (CustomEntityTypeCapabilities)Enum.Parse(typeof(CustomEntityTypeCapabilities), (string)e.Attribute("capabilities"), true))).ToList();
        }

        /// <summary>
        /// The custom entity type of the id, or null when the system defines none of that id.
        /// </summary>
        public Lantedor.Synergis.Common.CustomEntityTypeDescriptor GetCustomEntityTypeDescriptor(Guid id)
        {
            return ListCustomEntityTypeDescriptors().FirstOrDefault(descriptor => descriptor.Id == id);
        }

        public ICustomField GetCustomField(Guid customFieldGuid)
        {
            return CustomFields.FirstOrDefault(c => c.Guid == customFieldGuid);
        }

        public ICustomEvent GetCustomEvent(int eventId)
        {
            return CustomEvents.FirstOrDefault(e => e.EventID == eventId);
        }

        public List<SystemConfigData> GetSystemConfigElements(SystemConfigurationType type)
        {
            return Entity.Element.Elements("configElement")
                .Where(e => string.Equals((string)e.Attribute("type"), type.ToString(), StringComparison.OrdinalIgnoreCase))
                .Select(e => new SystemConfigData(type, (Guid?)e.Attribute("owner") ?? Guid.Empty, (Guid?)e.Attribute("id") ?? Guid.Empty, e.Value))
                .ToList();
        }

        /// <summary>
        /// The data of the element of a kind with an id (the system's own elements have the system configuration's id
        /// or none), or null.
        /// </summary>
        public string GetSystemConfigElement(SystemConfigurationType type, Guid id)
        {
            return GetSystemConfigElements(type).FirstOrDefault(e => e.Id == id || (id == Lantedor.Synergis.Common.Guids.SystemConfiguration && e.Id == Guid.Empty))?.Data;
        }

        public void AddOrUpdateSystemConfigElement(SystemConfigurationType type, Guid owner, Guid id, string data)
        {
            XElement element = Entity.Element.Elements("configElement").FirstOrDefault(e => string.Equals((string)e.Attribute("type"), type.ToString(), StringComparison.OrdinalIgnoreCase)
                && ((Guid?)e.Attribute("owner") ?? Guid.Empty) == owner && ((Guid?)e.Attribute("id") ?? Guid.Empty) == id);
            if (element == null)
            {
                element = new XElement("configElement", new XAttribute("type", type), new XAttribute("owner", owner), new XAttribute("id", id));
                Entity.Element.Add(element);
            }
            element.Value = data ?? string.Empty;
            OnChanged(ValidFlags.Configuration);
        }

        /// <summary>
        /// The event types the system raises: those of the event catalogue.
        /// </summary>
        public List<EventTypeData> Events => Lantedor.Synergis.Routables.Events.EventBuilder.Events.Select(definition => new EventTypeData(definition.Type)).Distinct().ToList();

        /// <summary>
        /// The partitions held by no other partition.
        /// </summary>
        public List<Guid> RootPartitions
        {
            get
            {
                List<DirectoryEntity> partitions = Client.Directory.OfType(EntityType.Partition.ToString()).ToList();
                return partitions.Where(partition => !partitions.Any(other => other.Members.Contains(partition.Guid))).Select(partition => partition.Guid).ToList();
            }
        }
    }
}
