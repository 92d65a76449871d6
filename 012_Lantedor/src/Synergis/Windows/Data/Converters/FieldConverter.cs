using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converts the values of a field, for display and for printing.
    /// </summary>
    public abstract class FieldConverter : IValueConverter
    {
        protected FieldConverter()
        {
        }

        protected FieldConverter(IWorkspace workspace, string fieldName)
        {
            Workspace = workspace;
            FieldName = fieldName;
        }

        /// <summary>
        /// Gets the workspace the converter reads entities and settings from.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the directory proxy of the workspace, or null.
        /// </summary>
        public IDatastoreProxy Proxy
        {
            get { return Workspace?.Proxy; }
        }

        /// <summary>
        /// Gets or sets the name of the field's data column.
        /// </summary>
        public string FieldName { get; set; }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(GetType().Name + " converts one way only.");
        }

        /// <summary>
        /// Converts a value of the field for printing or export.
        /// </summary>
        public virtual object ConvertForPrinting(object value, DataRow row, FieldConversionSettings settings)
        {
            return ConvertValue(value, typeof(string), null, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Converts a value of the field; by default through <see cref="Convert"/>.
        /// </summary>
        protected virtual object ConvertValue(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
