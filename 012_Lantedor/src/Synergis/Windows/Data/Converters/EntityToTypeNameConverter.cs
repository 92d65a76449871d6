/*
 * Turns an entity Guid into the localized name of its entity type for WPF bindings, looking the
 * entity up through the inherited Proxy.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Value converter that converts a GUID (entity) to the localized name of its type
    /// </summary>
    [ValueConversion(typeof(Guid), typeof(string))]
    public sealed class EntityToTypeNameConverter : WorkspaceConverter
    {
        #region Methods

        public override object Convert(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            // With no proxy, or a value that is not a Guid (null included), the result is an empty
            // string instead of an exception.
            if (Proxy == null || !(value is Guid))
            {
                return string.Empty;
            }

            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>((Guid)value);

            return entity == null ? string.Empty : TLanguage.GetString(entity.Type);
        }
        #endregion
    }
}
