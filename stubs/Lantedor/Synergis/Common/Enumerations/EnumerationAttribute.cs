// Stand-in for the SDK's enumeration metadata (the framework assembly is not here): the string resource that names an enumeration value.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Enum, AllowMultiple = false)]
    public class EnumerationAttribute : Attribute
    {
        public EnumerationAttribute()
        {
        }

        public EnumerationAttribute(int resourceId)
        {
            ResourceId = resourceId;
        }

        public int ResourceId { get; set; }

        /// <summary>
        /// Whether the value is shown in lists and texts.
        /// </summary>
        public bool Visible { get; set; } = true;

        /// <summary>
        /// The order of the value in lists.
        /// </summary>
        public int Priority { get; set; }

        public Lantedor.Sentinel.Common.Enumerations.Images.SmallImage SmallImage { get; set; }

        public Lantedor.Sentinel.Common.Enumerations.Images.MediumImage MediumImage { get; set; }

        public Lantedor.Sentinel.Common.Enumerations.Images.LargeImage LargeImage { get; set; }
    }
}
