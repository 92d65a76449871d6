using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Value converter that converts a GUID (e.vent entity) into the logical id of that entity. (If the logical Id exists)
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [ValueConversion(typeof(Guid), typeof(string))]
    public class EntityToLogicalIdConverter : WorkspaceConverter
    {
        #region Methods

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">Parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (Proxy == null || value == null)
            {
                return string.Empty;
            }

            if (value is Guid)
            {
                Guid guidValue = (Guid)value;
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(guidValue);

                if (entity != null)
                {
                    if (entity.LogicalID != null)
                    {
                        return entity.LogicalID.Value;
                    }
                }

                if (parameter is string)
                {
                    return parameter;
                }
            }

            return string.Empty;
        }
        #endregion
    }
}
