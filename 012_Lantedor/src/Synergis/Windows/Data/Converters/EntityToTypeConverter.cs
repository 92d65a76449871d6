using System;
using System.Globalization;
using System.Windows.Data;

using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Value converter that converts a GUID (e.vent entity) to its actual enum type
    /// </summary>
    [ValueConversion(typeof(Guid), typeof(EntityType))]
    public sealed class EntityToTypeConverter : WorkspaceConverter
    {
        #region Methods

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="typeTarget">The type of the binding target property.</param>
        /// <param name="parameter">Parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public override object Convert(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            if (Proxy == null || value == null || !(value is Guid))
            {
                return EntityType.None;
            }

            Guid entityGuid = (Guid)value;
            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);

            return entity == null ? EntityType.None : entity.Type;
        }
        #endregion
    }
}
