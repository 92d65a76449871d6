/*
 * Serializable criteria holding three sharing flags, each written as an XML attribute; the
 * parameterless constructor lets XmlSerializer create instances.
 */
using System.Xml.Serialization;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    [XmlRoot]
    public class EntitySharingCriteria : Criteria
    {
        [XmlAttribute]
        public bool Shared { get; set; }

        [XmlAttribute]
        public bool SharedOverride { get; set; }

        [XmlAttribute]
        public bool SharedOverrideSearch { get; set; }

        public EntitySharingCriteria()
        {
        }

        /// <summary>
        /// Argument order is shared, sharedOverrideSearch, sharedOverride, which differs from the
        /// property declaration order, so the search flag goes second.
        /// </summary>
        public EntitySharingCriteria(bool shared, bool sharedOverrideSearch, bool sharedOverride)
        {
            Shared = shared;
            SharedOverrideSearch = sharedOverrideSearch;
            SharedOverride = sharedOverride;
        }
    }
}
