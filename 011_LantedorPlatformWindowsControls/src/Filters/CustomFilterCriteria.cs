using System.Xml.Serialization;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Custom filter criteria.
    /// </summary>
    [XmlRoot]
    public class CustomFilterCriteria : Criteria
    {
        /// <summary>
        /// Gets or sets the criteria value.
        /// </summary>
        [XmlAttribute]
        public string Value { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CustomFilterCriteria()
        {
        }

        /// <summary>
        /// Constructor with value as parameter.
        /// </summary>
        /// <param name="value">The value.</param>
        public CustomFilterCriteria(string value)
        {
            Value = value;
        }
    }
}
