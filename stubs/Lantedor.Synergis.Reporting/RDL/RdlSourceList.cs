// Stand-in for the reporting framework's report definitions (the framework assembly is not here): the data sources of a
// report definition (RDL).
using System.Collections.Generic;

namespace Lantedor.Synergis.Reporting.RDL
{
    public class RdlSourceList : List<RdlSource>
    {
    }
}
