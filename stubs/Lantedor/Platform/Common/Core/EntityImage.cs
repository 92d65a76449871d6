// Stand-in for the framework (the framework assembly is not here): the icon of an entity: its custom icon from the file cache when it has one, else the image of its type.
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
namespace Lantedor.Platform.Common.Core
{
    public static class EntityImage
    {
        public static ImageSource GetSmallImage(IDatastoreProxy proxy, Guid entityGuid, bool showStatus)
        {
            return GetImage(proxy, entityGuid, false, Guid.Empty);
        }

        public static ImageSource GetSmallImage(IDatastoreProxy proxy, Guid entityGuid, bool showStatus, Guid ownerEntityGuid)
        {
            return GetImage(proxy, entityGuid, false, Guid.Empty);
        }

        public static ImageSource GetSmallImage(IDatastoreProxy proxy, Guid entityGuid, bool showStatus, bool showCustomCameraIcon, Guid customIcon)
        {
            return GetImage(proxy, entityGuid, false, customIcon);
        }

        public static ImageSource GetLargeImage(IDatastoreProxy proxy, Guid entityGuid, bool showStatus)
        {
            return GetImage(proxy, entityGuid, true, Guid.Empty);
        }

        public static ImageSource GetLargeImage(IDatastoreProxy proxy, Guid entityGuid, bool showStatus, bool showCustomCameraIcon)
        {
            return GetImage(proxy, entityGuid, true, Guid.Empty);
        }

        public static ImageSource GetLargeImage(IDatastoreProxy proxy, Guid entityGuid, bool showStatus, bool showCustomCameraIcon, Guid customIcon)
        {
            return GetImage(proxy, entityGuid, true, customIcon);
        }

        private static ImageSource GetImage(IDatastoreProxy proxy, Guid entityGuid, bool large, Guid customIcon)
        {
            IBOEntity entity = proxy?.EntityManager.GetEntity<IBOEntity>(entityGuid);
            if (entity == null)
            {
                return null;
            }
            if (customIcon == Guid.Empty)
            {
                customIcon = entity.CustomIcon;
            }
            if (customIcon != Guid.Empty && proxy.EntityManager.SystemConfiguration != null)
            {
                byte[] bytes = proxy.FileCacheManager?.GetFile(proxy.EntityManager.SystemConfiguration.EntityGuid, customIcon);
                if (bytes != null && bytes.Length > 0)
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = new MemoryStream(bytes);
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
            }
            return large ? ImageProvider.GetImageSource(entity.Type.GetLargeImage()) : ImageProvider.GetImageSource(entity.Type.GetSmallImage());
        }

        /// <summary>
        /// The images of the catalogue a user can give entities of the type as custom icon: the small images named
        /// after the type (the type's own and its variants).
        /// </summary>
        public static System.Collections.Generic.IEnumerable<Enum> GetCustomIcons(EntityType entityType)
        {
            string prefix = entityType.ToString();
            foreach (Lantedor.Sentinel.Common.Enumerations.Images.SmallImage image in Enum.GetValues(typeof(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage)))
            {
                if (image.ToString().StartsWith(prefix, StringComparison.Ordinal))
                {
                    yield return image;
                }
            }
        }
    }
}
