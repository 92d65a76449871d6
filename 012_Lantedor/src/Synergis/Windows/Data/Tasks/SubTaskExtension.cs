/*
 * Wraps one tag, either a SubTask or an EntityType value, and derives a display name and a large
 * icon from it for a home-page sub-item. Both properties test the tag's runtime type on every read
 * and look the resources up again, so nothing is cached. Any other tag, null included, gives an
 * empty name and no icon.
 */
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Sentinel.Common.Config.Define;

namespace Lantedor.Synergis.Windows.Data.Tasks
{
    /// <summary>
    /// Task extension for subtask tasks
    /// </summary>
    public class SubTaskExtension : ISubTaskExtension, Lantedor.Platform.Interfaces.Home.IHomeSubItem
    {
        #region ITaskExtension Members

        /// <summary>
        /// Fetches the name.
        /// </summary>
        /// <value>The name of the task.</value>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                // A SubTask name comes from the resource id on its enumeration attribute; a value
                // without that attribute falls through to the empty string.
                if (Tag is SubTask)
                {
                    var attribute = ((SubTask) Tag).GetEnumerationAttribute();
                    if (attribute != null)
                    {
                        return TLanguage.GetString(attribute.ResourceId);
                    }
                }
                else if (Tag is EntityType)
                {
                    // An EntityType name is the upper-case plural name from the global entity
                    // definition, not from the enumeration attribute the icon uses.
                    var entityTypeDefinition = GlobalTypes.GetEntityDefinition((EntityType)Tag);
                    if(entityTypeDefinition != null)
                    {
                        return TLanguage.GetString(entityTypeDefinition.PluralNameUpperCaseResourceID);
                    }
                }

                // Also returned for a null tag, since the type tests fail on null.
                return string.Empty;
            }
        }

        /// <summary>
        /// Fetches the icon.
        /// </summary>
        /// <value>The icon.</value>
        public ImageSource Icon
        {
            get
            {
                if (Tag is SubTask)
                {
                    var attribute =((SubTask) Tag).GetEnumerationAttribute();
                    if(attribute != null)
                    {
                        return ImageProvider.GetImageSource(attribute.LargeImage);
                    }
                }
                else if (Tag is EntityType)
                {
                    // Unlike Name, the EntityType icon comes from the value's enumeration
                    // attribute, so one of the two can be found while the other is missing.
                    var attribute = ((EntityType)Tag).GetEnumerationAttribute();
                    if (attribute != null)
                    {
                        return ImageProvider.GetImageSource(attribute.LargeImage);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the extension tag.
        /// </summary>
        /// <value>The extension tag.</value>
        public object Tag { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SubTaskExtension"/> class.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public SubTaskExtension(object tag)
        {
            // The tag is stored as given with no type check; an unsupported tag only shows up as
            // an empty Name and a null Icon.
            Tag = tag;
        }
    }
}
