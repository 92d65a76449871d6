/*
 * Builds the list of enum values a filter accepts from the generic enum type T. It keeps only
 * values that carry an enumeration attribute and, for UnitType, only values the feature
 * availability manager reports as available. The list is filled once, in the constructor.
 */
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    public class AllValuesEnumerationFilterConfig<T> : EnumerationFilterConfig
    {
        /// <summary>
        /// Exposes the same list instance the constructor filled, not a copy.
        /// </summary>
        public override IList<Enum> AcceptedValues => m_acceptedValues;

        private readonly List<Enum> m_acceptedValues = new List<Enum>();

        public AllValuesEnumerationFilterConfig()
        {
            Type enumType = typeof(T);

            // A non-enum T fails at construction, so an instance only ever holds enum values.
            if (!enumType.IsEnum)
            {
                throw new NotSupportedException("This class is meant to be used with a type T which is an enum.");
            }

            foreach (Enum value in enumType.GetEnumValues())
            {
                //Special case for UnitType, both because of legacy (so that we don't break the type of values saved) and feature availability.
                if (enumType == typeof(UnitType) && !FeatureAvailabilityManager.Instance.IsAvailable((UnitType)(object)value))
                {
                    continue;
                }

                // Values without an enumeration attribute are left out of the accepted list.
                if (value.GetEnumerationAttribute() != null)
                {
                    m_acceptedValues.Add(value);
                }
            }
        }
    }
}
