// Stand-in for the framework's custom field helpers (the framework assembly is not here): finds a custom field
// definition in the system configuration and writes a custom field value as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Common.Core.CustomFields
{
    public static class CustomFieldHelper
    {
        public static ICustomField GetCustomField(IDatastoreProxy proxy, Guid customFieldGuid)
        {
            IBOSystemConfiguration configuration = proxy?.EntityManager.SystemConfiguration;
            return configuration?.CustomFields?.FirstOrDefault(field => field.Guid == customFieldGuid);
        }

        public static string ConvertValueToString(IDatastoreProxy proxy, object value, CustomFieldType valueType)
        {
            if (value == null)
            {
                return null;
            }
            switch (valueType)
            {
                case CustomFieldType.Entity:
                    var entity = value is Guid ? proxy.EntityManager.GetEntity<IBOEntity>((Guid)value) : null;
                    return entity?.Name;
                case CustomFieldType.Image:
                    return (Guid)value == Guid.Empty ? null : value.ToString();
                case CustomFieldType.DateTime:
                    return ((DateTime)value).ToString("g", CultureInfo.CurrentCulture);
                case CustomFieldType.Time:
                    return ((DateTime)value).ToString("t", CultureInfo.CurrentCulture);
                default:
                    return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Returns the custom fields defined on the entity type (on its custom type, for custom entities).
        /// </summary>
        public static IList<ICustomField> GetRelatedCustomFields(IDatastoreProxy proxy, EntityTypeData entityType)
        {
            IBOSystemConfiguration configuration = proxy?.EntityManager.SystemConfiguration;
            if (configuration?.CustomFields == null)
            {
                return new List<ICustomField>();
            }
            return configuration.CustomFields.Where(field => field.EntityType == entityType.Type).ToList();
        }

        public static IList<ICustomField> GetRelatedCustomFields(IDatastoreProxy proxy, EntityType entityType)
        {
            return GetRelatedCustomFields(proxy, new EntityTypeData(entityType));
        }

        /// <summary>
        /// Writes the value of a custom field of the entity (an image field holds the guid of its picture).
        /// </summary>
        public static void SetCustomFieldValue(Guid customFieldGuid, CustomFieldType valueType, ICustomFieldEntity entity, object value)
        {
            if (valueType == CustomFieldType.Image)
            {
                entity.SetCustomFieldImageValue(customFieldGuid, value is Guid ? (Guid)value : Guid.Empty);
            }
            else
            {
                entity.SetCustomFieldValue(customFieldGuid, value);
            }
        }
    }
}
