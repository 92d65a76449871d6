using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converts the value of an entity custom field (the guid of an entity) in a result row to the entity's name or icon.
    /// The bindings are the target element, the row (a DataRowView) and the row's values.
    /// </summary>
    public sealed class CustomFieldEntityConverter : IMultiValueConverter, IValueConverter
    {
        /// <summary>
        /// What the entity is converted to.
        /// </summary>
        public enum ConversionType
        {
            Name,
            Image
        }

        private readonly string m_fieldName;

        private readonly ConversionType m_conversionType;

        public CustomFieldEntityConverter(string fieldName, ConversionType conversionType)
        {
            m_fieldName = fieldName;
            m_conversionType = conversionType;
        }

        /// <summary>
        /// Gets the workspace the entities are read from.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2)
            {
                return null;
            }
            var row = values[1] as DataRowView;
            if (row == null || !row.Row.Table.Columns.Contains(m_fieldName) || row.Row.RowState == DataRowState.Detached)
            {
                return null;
            }
            return Convert(row.Row[m_fieldName], targetType, parameter, culture);
        }

        /// <summary>
        /// Converts the value of the custom field (the guid of an entity, or its wrapper) itself, as a printed value is.
        /// </summary>
        public object Convert(object fieldValue, Type targetType, object parameter, CultureInfo culture)
        {
            var wrapper = fieldValue as CustomFieldValueWrapper;
            object value = wrapper != null ? wrapper.Value : fieldValue;
            if (!(value is Guid) || (Guid)value == Guid.Empty || Workspace == null || Workspace.Proxy == null)
            {
                return null;
            }
            IBOEntity entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>((Guid)value);
            if (entity == null)
            {
                return null;
            }
            return m_conversionType == ConversionType.Name
                ? (object)entity.Name
                : ImageProvider.GetImageSource(entity.Type.GetSmallImage());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("CustomFieldEntityConverter converts one way only.");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("CustomFieldEntityConverter converts one way only.");
        }
    }
}
