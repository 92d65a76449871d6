// Stand-in for the reporting framework's report definitions (the framework assembly is not here): a data source of a
// report definition (RDL): its table and the columns printed from it.
using System;
using System.Collections.Generic;
using System.Data;

namespace Lantedor.Synergis.Reporting.RDL
{
    public class RdlSource
    {
        public RdlSource(DataTable data, IEnumerable<RdlField> fields)
        {
            Id = Guid.NewGuid();
            Data = data;
            Fields = new List<RdlField>(fields);
        }

        public Guid Id { get; }

        public DataTable Data { get; }

        public List<RdlField> Fields { get; }
    }
}
