using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

using Lantedor.Platform.Common.Core;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Value converter that converts a GUID (e.vent entity) to its full name
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [ValueConversion(typeof(Guid), typeof(string))]
    public class EntityToFullNameConverter : WorkspaceConverter
    {
        private readonly string FullNameFormat;
        /// <summary>
        /// Create a new instance of the <see cref="EntityToFullNameConverter"/>.
        /// </summary>
        public EntityToFullNameConverter()
        {
            FullNameFormat = TLanguage.GetString(3602);
        }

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
            Guard.NotNull(Workspace, "Workspace");

            string unknownRepresentation = parameter as string;
            string fullName = null;
            if (value is Guid)
            {
                var guidValue = (Guid)value;
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(guidValue);

                if (entity != null)
                {
                    switch (entity.Type)
                    {
                        case EntityType.User:
                            var user = entity as IBOUser;
                            if (user != null && !string.IsNullOrEmpty(user.FirstName) && !string.IsNullOrEmpty(user.LastName))
                            {
                                fullName = string.Format(FullNameFormat, user.FirstName, user.LastName);
                            }
                            break;
                        case EntityType.Cardholder:
                        case EntityType.Visitor:
                            var cardholder = entity as IBOCardholder;
                            if (cardholder != null && !string.IsNullOrEmpty(cardholder.FirstName) && !string.IsNullOrEmpty(cardholder.LastName))
                            {
                                fullName = string.Format(FullNameFormat, cardholder.FirstName, cardholder.LastName);
                            }
                            break;      
                        default:
                            break;
                    }
                    if (string.IsNullOrEmpty(fullName))
                    {
                        fullName = entity.Name;
                    }
                }
            }

            return fullName ?? unknownRepresentation;
        }

        #endregion
    }
}
