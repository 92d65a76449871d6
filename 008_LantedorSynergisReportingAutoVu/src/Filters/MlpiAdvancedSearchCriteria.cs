using System.Xml.Serialization;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// Defines the criterias to filter an alert's query by LPI Settings
    /// </summary>
    [XmlRoot]
    public sealed class MlpiAdvancedSearchCriteria : Criteria
    {
        /// <summary>
        /// Designates whether the filter is checked or not.
        /// </summary>
        [XmlAttribute]
        public bool QueryManuallyRemovedOnly { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MlpiAdvancedSearchCriteria"/> class
        /// </summary>
        public MlpiAdvancedSearchCriteria()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MlpiAdvancedSearchCriteria"/> class
        /// </summary>
        /// <param name="queryManuallyRemovedOnly">Designates whether the filter should only query results that were manually removed or not.</param>
        public MlpiAdvancedSearchCriteria(
            bool queryManuallyRemovedOnly)
        {
            QueryManuallyRemovedOnly = queryManuallyRemovedOnly;
        }
    }
}
