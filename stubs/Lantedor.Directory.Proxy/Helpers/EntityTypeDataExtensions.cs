// Stand-in for the directory client's helper assembly (not available here): the name and icon of an entity type key as
// the client shows them (a custom entity type by its descriptor, a role sub-type by its external system).
using System;
using System.Windows.Media;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Directory.Proxy.Helpers
{
    public static class EntityTypeDataExtensions
    {
        /// <summary>
        /// The name of the type: a custom entity type's descriptor name, a role's external system, else the entity type's name.
        /// </summary>
        public static string GetName(this EntityTypeData entityTypeData, IDatastoreProxy proxy)
        {
            if (entityTypeData.Type == EntityType.CustomEntity && entityTypeData.CustomType != Guid.Empty && proxy?.EntityManager?.SystemConfiguration != null)
            {
                CustomEntityTypeDescriptor descriptor = proxy.EntityManager.SystemConfiguration.GetCustomEntityTypeDescriptor(entityTypeData.CustomType);
                if (descriptor != null && !string.IsNullOrEmpty(descriptor.Name))
                {
                    return descriptor.Name;
                }
            }
            if (entityTypeData.Type == EntityType.Role && entityTypeData.SubType != EntityTypeData.AnySubType
                && Enum.IsDefined(typeof(ExternalSystemType), Enum.ToObject(typeof(ExternalSystemType), entityTypeData.SubType)))
            {
                return TLanguage.GetString((Enum)Enum.ToObject(typeof(ExternalSystemType), entityTypeData.SubType));
            }
            return TLanguage.GetString(entityTypeData.Type);
        }

        /// <summary>
        /// The small icon of the entity type.
        /// </summary>
        public static ImageSource GetSmallImageSource(this EntityTypeData entityTypeData, IDatastoreProxy proxy)
        {
            return ImageProvider.GetImageSource(entityTypeData.Type.GetSmallImage());
        }
    }
}
