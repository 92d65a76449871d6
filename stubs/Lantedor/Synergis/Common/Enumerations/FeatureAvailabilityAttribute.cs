// Stand-in for the SDK's feature marking (the framework assembly is not here): marks a type or an enumeration value as
// part of licensed features; the client's FeatureAvailabilityManager decides whether they are available.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Interface, AllowMultiple = true)]
    public sealed class FeatureAvailabilityAttribute : Attribute
    {
        public FeatureAvailabilityAttribute(params string[] features)
        {
            Features = features ?? new string[0];
        }

        /// <summary>
        /// The ids of the features, as GUID strings.
        /// </summary>
        public string[] Features { get; }
    }
}
