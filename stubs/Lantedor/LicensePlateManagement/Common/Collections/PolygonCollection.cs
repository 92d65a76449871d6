// Stand-in for the LPR contracts (not available here): the geographic regions a query or a filter is about.
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.LicensePlateManagement;

namespace Lantedor.LicensePlateManagement.Common.Collections
{
    public class PolygonCollection : List<IPolygon>
    {
    }
}
