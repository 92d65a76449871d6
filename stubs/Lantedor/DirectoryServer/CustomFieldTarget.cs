// Stand-in for the directory client (the directory server is not rebuilt here): answers a custom field definition from
// its element of the system configuration in the directory's data file:
//   <customField guid="..." fieldName="Speed" valueType="Int32" entityType="Camera" defaultValue="12" isMandatory="true"
//                showInReports="false"  not shown by reports and searches (default: shown)
//                partition="...">      seen only by the administrators and the partition's members (default: all)
//     <value>12</value><value>30</value>                  the values the field is picked from (none: typed freely)
//   </customField>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.DirectoryServer
{
    public sealed class CustomFieldTarget
    {
        readonly XElement m_element;

        public CustomFieldTarget(XElement element)
        {
            m_element = element;
        }

        public Guid Guid => (Guid)m_element.Attribute("guid");

        public string FieldName => (string)m_element.Attribute("fieldName") ?? string.Empty;

        public CustomFieldType ValueType => (CustomFieldType)Enum.Parse(typeof(CustomFieldType), (string)m_element.Attribute("valueType") ?? "Text", true);

        public EntityType EntityType => (EntityType)Enum.Parse(typeof(EntityType), (string)m_element.Attribute("entityType") ?? "None", true);

        public object DefaultValue => (string)m_element.Attribute("defaultValue");

        public bool IsMandatory => (bool?)m_element.Attribute("isMandatory") ?? false;

        public Guid Partition => (Guid?)m_element.Attribute("partition") ?? Guid.Empty;

        public bool ShowInReports => (bool?)m_element.Attribute("showInReports") ?? true;

        public IList<string> ValueList => m_element.Elements("value").Select(value => value.Value).ToList();
    }
}
