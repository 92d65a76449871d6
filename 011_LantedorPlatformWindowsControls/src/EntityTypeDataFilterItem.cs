using Lantedor.ComponentModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Synergis.Common.Config;
using Lantedor.Windows.Data;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// An item that represents an <see cref="EntityTypeDataFilter"/>.
    /// </summary>
    public class EntityTypeDataFilterItem : NotifyPropertyObject, IComparable<EntityTypeDataFilterItem>
    {
        /// <summary>
        /// The template key used to show the checkable entity types.
        /// </summary>
        public static readonly Guid CheckableDataTemplateKey = new Guid("FC80DB01-5D02-410F-9752-F0BFDC9AC6EB");

        static EntityTypeDataFilterItem()
        {
            // NOTE: this is to make sure that each time the class is used, the appropriate data
            //       template wil be present.

            Lantedor.Windows.Data.ResourceHelper.TryMergeResourceDictionary(Application.Current,
                typeof(EntityTypeDataFilterItem).Assembly, @"EntityItem/EntityTypeDataItemTemplate.xaml");
        }

        private string m_name;
        private ImageSource m_icon;

        /// <summary>
        /// Gets the value represented by this item.
        /// </summary>
        public EntityTypeDataFilter Value { get; }

        /// <summary>
        /// Gets or sets the icon of the item.
        /// </summary>
        public ImageSource Icon { get => m_icon; set => SetValue(ref m_icon, value, nameof(Icon)); }

        private bool m_isChecked;

        /// <summary>
        /// Gets or sets a value indicating whether the item is being checked.
        /// </summary>
        public bool IsChecked { get => m_isChecked; set => SetValue(ref m_isChecked, value, nameof(IsChecked)); }

        /// <summary>
        /// Direct binding to <see cref="EntityTypeData.Name"/> property.
        /// </summary>
        public string Name { get => m_name; set => SetValue(ref m_name, value, nameof(Name)); }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityTypeDataFilterItem"/> class.
        /// </summary>
        /// <param name="value">The value that this item represents.</param>
        public EntityTypeDataFilterItem(EntityTypeDataFilter value)
        {
            Value = value;
        }

        /// <summary>
        /// Refreshes the properties of the item.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        public void Update(Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy)
        {
            byte subType = 255;
            if (Value.Subtypes.Count == 1)
            {
                subType = Value.Subtypes.First();
            }

            var entityTypeData = new EntityTypeData(Value.Type, subType, Value.CustomType);

            Icon = entityTypeData.GetSmallImageSource(proxy);
            Name = entityTypeData.GetName(proxy);
        }

        /// <inheritdoc />
        public int CompareTo(EntityTypeDataFilterItem other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (other is null) return 1;
            return string.Compare(m_name, other.m_name, StringComparison.Ordinal);
        }
    }
}
