// Stand-in for the framework's custom field helpers (the framework assembly is not here): finds a custom field
// definition in the system configuration, lists the fields of an entity type, and reads and writes a custom field value.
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
        /// Returns the custom fields of the entity type that the user may see: those of the partitions he is no member
        /// of are hidden from a user who is no administrator (the field's partition attribute names its partition).
        /// </summary>
        public static IList<ICustomField> GetRelatedCustomFields(IDatastoreProxy proxy, EntityTypeData entityType, bool onlyAccessible, Guid userGuid)
        {
            IList<ICustomField> fields = GetRelatedCustomFields(proxy, entityType);
            IBOUser user = onlyAccessible ? proxy.EntityManager.GetEntity<IBOUser>(userGuid) : null;
            return user == null ? fields : fields.Where(field => field.Partition == Guid.Empty || user.HasAccess(field.Partition)).ToList();
        }

        public static IList<ICustomField> GetRelatedCustomFields(IDatastoreProxy proxy, EntityType entityType, bool onlyAccessible, Guid userGuid)
        {
            return GetRelatedCustomFields(proxy, new EntityTypeData(entityType), onlyAccessible, userGuid);
        }

        /// <summary>
        /// The name of the column that holds a custom field of an entity type in a result table.
        /// </summary>
        public static string GetCustomFieldUniqueColumnName(ICustomField customField, EntityType entityType)
        {
            return entityType + "_" + customField.Guid.ToString("N");
        }

        public static string GetCustomFieldUniqueColumnName(ICustomField customField, EntityTypeData entityType)
        {
            return GetCustomFieldUniqueColumnName(customField, entityType.Type);
        }

        /// <summary>
        /// Reads the value of a custom field of the entity: a picture field gives its picture when loadPicture is set
        /// (else the picture's guid); an unset field gives the field's default value when useDefaultValue is set.
        /// </summary>
        public static object GetCustomFieldValue(IDatastoreProxy proxy, ICustomField customField, Guid entityGuid, bool loadPicture, bool useDefaultValue)
        {
            var entity = proxy.EntityManager.GetEntity<IBOEntity>(entityGuid) as ICustomFieldEntity;
            object value = entity?.GetCustomFieldValue(customField.Guid);
            if (value == null)
            {
                return useDefaultValue ? customField.DefaultValue : null;
            }
            if (customField.ValueType != CustomFieldType.Picture || !loadPicture)
            {
                return value;
            }
            Guid imageGuid = value is Guid ? (Guid)value : Guid.Empty;
            return imageGuid == Guid.Empty ? null : proxy.FileCacheManager.GetCustomFieldPicture(entityGuid, imageGuid, customField.Guid);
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
