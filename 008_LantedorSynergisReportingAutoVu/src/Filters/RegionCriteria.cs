using System.Linq;
using Lantedor.LicensePlateManagement.Common.Collections;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// The geographic regions (drawn on a map) that the reads must be in.
    /// </summary>
    public class RegionCriteria : Criteria
    {
        public PolygonCollection Regions { get; } = new PolygonCollection();

        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            return new CriteriaSummary(string.Join(", ", Regions.Select(r => r.Name).Where(n => !string.IsNullOrEmpty(n))));
        }
    }
}
