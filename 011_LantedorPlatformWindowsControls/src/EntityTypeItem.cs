/*
 * Describes one entity type for display, pairing its EntityType value with an icon and a name that
 * WPF can bind to. The main constructor fills in missing parts from shared lookups: the icon comes
 * from the image provider using the type's small image, and the name comes from the type's global
 * definition, localized through its resource id. Items sort by name through CompareTo.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents an entity type item.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class EntityTypeItem : DependencyObject, IComparable<EntityTypeItem>
    {
        /// <summary>
        /// Both are dependency properties so that bindings see changes; their setters are
        /// protected, so only this class or a derived class changes them.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(EntityTypeItem));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(EntityTypeItem));

        /// <summary>
        /// Get or set the icon of the entity type.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            protected set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Get or set the name of the entity type.
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            protected set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Gets the type of entity.
        /// </summary>
        public EntityType Type
        {
            get
            {
                return m_entityType;
            }

            private set
            {
                m_entityType = value;
            }
        }
        /// <summary>
        /// Backing field for Type, set only by the constructor.
        /// </summary>
        private EntityType m_entityType;


        /// <summary>
        /// Initializes a new instance of the  <see cref="EntityTypeItem"/> class.
        /// </summary>
        /// <param name="type">The entity type.</param>
        public EntityTypeItem(EntityType type)
            : this(type, null, null)
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the  <see cref="EntityTypeItem"/> class.
        /// </summary>
        /// <param name="type">The entity type.</param>
        /// <param name="typeName">Name of the entity type.</param>
        public EntityTypeItem(EntityType type, string typeName)
            : this(type, typeName, null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the  <see cref="EntityTypeItem"/> class.
        /// </summary>
        /// <param name="type">The entity type.</param>
        /// <param name="typeName">Name of the entity type.</param>
        /// <param name="icon">The entity type icon.</param>
        public EntityTypeItem(EntityType type, string typeName, ImageSource icon)
        {
            m_entityType = type;
            // A supplied icon is kept as it is; null falls back to the image looked up for this
            // entity type.
            Icon = icon ?? ImageProvider.GetImageSource(type.GetSmallImage()); 

            EntityTypeDefinition typeDefinition = GlobalTypes.GetEntityDefinition(type);

            // When no definition is found for the type, Name is the passed typeName, which may be
            // null.
            if (typeDefinition != null)
            {
                // A passed typeName takes precedence over the localized name from the definition's
                // resource id.
                Name = typeName ?? TLanguage.GetString(typeDefinition.NameResourceID);
            }
            else
            {
                Name = typeName;
            }
        }

        /// <summary>
        /// Compares the current instance with another object of the same type and returns
        /// an integer that indicates whether the current instance precedes, follows, or
        /// occurs in the same position in the sort order as the other object.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>
        /// An integer value that indicates whether the current instance precedes, follows, or
        /// occurs in the same position in the sort order as the other object.
        /// </returns>
        public int CompareTo(EntityTypeItem other)
        {
            // A null other compares as equal instead of sorting first or last.
            if (other == null)
            {
                return 0;
            }

            // string.Compare compares using the current culture, so the sort order follows the
            // displayed, localized names.
            return string.Compare(Name, other.Name);
        }
    }
}
