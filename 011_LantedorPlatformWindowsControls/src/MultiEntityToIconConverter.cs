using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Platform.Common.Core;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Converts an embedded entity identifier and its owner identifier to a rendered icon off an entity.
    /// </summary>
    [ValueConversion(typeof(Guid), typeof(Image))]
    public class MultiEntityToIconConverter : MultiWorkspaceConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiEntityToIconConverter" /> class.
        /// </summary>
        public MultiEntityToIconConverter()
        {
            ShowStatus = true;
        }

        /// <summary>
        /// Whether to show the entity status when it has one
        /// </summary>
        public bool ShowStatus { get; set; }

        /// <summary>
        /// Whether to use a custom asset when the entity is a camera without an owner
        /// </summary>
        public bool ShowCustomCameraIcon { get; set; }

        /// <summary>
        /// Converts the specified source array of Guids into an Image.
        /// </summary>
        /// <param name="arrayValue">The array containing the global identifier and its owner identifier.</param>
        /// <param name="typeTarget">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// Returns the image of the entity.
        /// </returns>
        public override object Convert(object[] arrayValue, Type typeTarget, object parameter, CultureInfo culture)
        {
            if (Proxy != null)
            {
                try
                {
                    // Expected argument is array of 2 Guids. Ignore otherwise.
                    Guid embeddedEntityId = Guid.Empty;
                    Guid ownerEntityId = Guid.Empty;

                    if (arrayValue.Count() == 2 && arrayValue[0] is Guid && arrayValue[1] is Guid)
                    {
                        embeddedEntityId = (Guid)arrayValue[0];
                        ownerEntityId = (Guid)arrayValue[1];
                    }

                    var camera = Workspace.Proxy.EntityManager.GetEntity<IBOCamera>(embeddedEntityId);
                    if (camera != null && ShowCustomCameraIcon && ownerEntityId == Guid.Empty)
                    {
                        return ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.LargeImage.CustomIconSnapshotEntity);
                    }

                    // Get entity and call the corresponding Get____Image method.
                    return EntityImage.GetSmallImage(Proxy, embeddedEntityId, ShowStatus, ownerEntityId);
                }
                catch
                {
                    // Skip errors for invalid entities.
                }
            }
            return null;
        }
    }
}
