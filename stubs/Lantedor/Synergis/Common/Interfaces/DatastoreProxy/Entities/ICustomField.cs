// Stand-in for the directory client's custom field definition (the framework assembly is not here): a field that the
// administrators added to an entity type.
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface ICustomField
    {
        Guid Guid { get; }

        string FieldName { get; }

        CustomFieldType ValueType { get; }

        EntityType EntityType { get; }

        object DefaultValue { get; }

        bool IsMandatory { get; }

        /// <summary>Whether reports and searches show the field.</summary>
        bool ShowInReports { get; }

        /// <summary>The partition whose members may see the field; empty for all users.</summary>
        Guid Partition { get; }

        /// <summary>
        /// The values that the field's value is picked from; empty when it is typed freely.
        /// </summary>
        IList<string> ValueList { get; }
    }
}
