using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Base class of the filters whose criteria are a list of typed fields that the user adds and fills
    /// (e.g. the metadata fields of a report), shown by a <see cref="TypedFieldFilter"/>.
    /// </summary>
    public abstract class TypedFieldFilterBase : FilterBase
    {
        /// <summary>
        /// The control that shows the fields of the filter.
        /// </summary>
        protected readonly TypedFieldFilter m_filter;

        /// <summary>
        /// The fields of the filter, as they are shown.
        /// </summary>
        protected readonly ObservableCollection<TypedFieldItem> m_lstFilterView = new ObservableCollection<TypedFieldItem>();

        protected TypedFieldFilterBase()
        {
            m_filter = new TypedFieldFilter(this);
            m_filter.CustomFieldListCtl.ItemsSource = m_lstFilterView;
            Content = m_filter;
        }

        /// <summary>
        /// Gets the fields of the filter.
        /// </summary>
        public IEnumerable<TypedFieldItem> FilterView
        {
            get { return m_lstFilterView; }
        }

        /// <summary>
        /// Removes a field from the filter.
        /// </summary>
        public abstract void RemoveTypedFieldItem(TypedFieldItem typedFieldItem);

        /// <summary>
        /// Gets whether a field of the given type can be searched on.
        /// </summary>
        protected virtual bool IsSearchableType(CustomFieldType type)
        {
            switch (type)
            {
                case CustomFieldType.Text:
                case CustomFieldType.Int32:
                case CustomFieldType.Decimal:
                case CustomFieldType.DateTime:
                case CustomFieldType.Time:
                case CustomFieldType.Entity:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Updates the state of the filter from the validity of its fields.
        /// </summary>
        protected void UpdateValidState()
        {
            IsStateValid = m_lstFilterView.All(item => item.IsValueValid());
        }
    }
}
