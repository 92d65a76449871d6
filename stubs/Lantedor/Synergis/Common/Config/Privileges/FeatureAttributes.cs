// Stand-in for the framework's feature catalogue (the framework assembly is not here): describes a feature of the
// catalogue for the feature management page: its texts, image, sub-features and the licence feature it needs.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Config.Privileges
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class FeatureAttributes : Attribute
    {
        public FeatureAttributes(int name, int description, Lantedor.Sentinel.Common.Enumerations.Images.SmallImage image, params string[] children)
        {
            Name = name;
            Description = description;
            Image = image;
            Children = new List<string>(children);
        }

        /// <summary>
        /// The id of the feature's name text.
        /// </summary>
        public int Name { get; }

        public int Description { get; }

        public Lantedor.Sentinel.Common.Enumerations.Images.SmallImage Image { get; }

        /// <summary>
        /// The ids of the sub-features, as the catalogue's fields hold them.
        /// </summary>
        public List<string> Children { get; }

        /// <summary>
        /// The licence feature without which the feature is not offered; empty for none.
        /// </summary>
        public string LicenseCheck { get; set; }

        /// <summary>
        /// Whether the feature is on when an appliance starts from its defaults.
        /// </summary>
        public bool ApplianceInitialValue { get; set; }
    }
}
