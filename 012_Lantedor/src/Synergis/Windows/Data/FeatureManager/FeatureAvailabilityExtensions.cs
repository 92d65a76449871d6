/*
 * Extension methods decide whether an enum value or a type is enabled by reading its
 * FeatureAvailabilityAttribute markings and asking FeatureAvailabilityManager.Instance about each
 * one's Features. Both methods count null input and unmarked members as available. Both succeed as
 * soon as any single attribute is accepted, so several attributes act as alternatives rather than
 * requirements.
 */
using System;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.FeatureManager
{
    /// <summary>
    /// Feature extensions.
    /// </summary>
    public static class FeatureAvailabilityExtensions
    {
        /// <summary>
        /// Check if the enum is available.
        /// </summary>
        /// <param name="eEnum">The enum.</param>
        /// <returns>True if the enum is available.</returns>
        public static bool IsAvailable(this Enum eEnum)
        {
            // No enum? tell it's available
            if (eEnum == null)
                return true;

            // get all attributes
            var attributes = eEnum.GetFieldAttributes<FeatureAvailabilityAttribute>();
            // no attributes? tell that it's available
            if (attributes == null || attributes.Length == 0)
                return true;

            // feature may have multiple attributes so get all that are available
            foreach (var attrib in attributes)
            {
                // One accepted attribute is enough: a value marked with two attributes, the first
                // refused and the second accepted, returns true on the second pass.
                if (FeatureAvailabilityManager.Instance.IsAvailable(attrib.Features))
                    return true;
            }
              
            // Reached only when every attribute's features were refused.
            return false;
        }

        /// <summary>
        /// Check if the type is available.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>True if the type is available.</returns>
        public static bool IsAvailable(this Type type)
        {
            // No type? tell it's available
            if (type == null)
                return true;

            // get all attributes
            var attributes = type.GetCustomAttributes(typeof (FeatureAvailabilityAttribute), false) as FeatureAvailabilityAttribute[];

            // no attributes?
            if (attributes == null || attributes.Length < 1)
                return true;

            // feature may have multiple attributes so get all that are available
            foreach (var attrib in attributes)
            {
                // The attributes were read with inherit set to false, so markings on base types do
                // not count here.
                if (FeatureAvailabilityManager.Instance.IsAvailable(attrib.Features))
                    return true;
            }

            return false;
        }
    }
}
