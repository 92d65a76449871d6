/*
 * Looks up an entity by GUID in the entity manager of the proxy set through Initialize and returns
 * its name. EmptyValue and InaccessibleValue are returned when there is nothing to look up or
 * nothing is found.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converts an entity GUID to the entity name.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    [ValueConversion(typeof(Guid), typeof(string))]
    public class EntityToNameConverter : WorkspaceConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var proxy = Proxy;
            if (proxy != null && value is Guid)
            {
                var item = (Guid)value;
                // Guid.Empty skips the lookup and yields EmptyValue, the same result as an unset
                // proxy or a value that is not a Guid.
                if (item == Guid.Empty)
                {
                    return EmptyValue;
                }
                var device = proxy.EntityManager.GetEntity<IBOEntity>(item);
                if (device != null)
                {
                    string name = device.Name;
                    // With IncludeLogicalId, a name "Door" with LogicalID 12 becomes "Door (12)";
                    // an entity without a logical ID keeps its bare name.
                    if (IncludeLogicalId)
                    {
                        if (device.LogicalID.HasValue)
                        {
                            name += " (" + device.LogicalID.Value + ")";
                        }
                    }
                    return name;
                }
                // A GUID the entity manager does not return an entity for gives InaccessibleValue,
                // so a missing entity can be shown differently from an empty selection.
                return InaccessibleValue;
            }
            return EmptyValue;
        }

        public string EmptyValue { get; set; }

        public string InaccessibleValue { get; set; }

        public bool IncludeLogicalId { get; set; }
    }
}
