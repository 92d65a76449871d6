// Stand-in for the incident report of the reporting framework (the framework assembly is not here): reads the entity
// references that an incident record keeps in its GuidReference field.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Reporting.Reports
{
    public static class IncidentReportResult
    {
        static readonly char[] s_separators = { ';', ',', '|', ' ', '\t', '\r', '\n' };

        /// <summary>
        /// The entity guids of a reference list, in order; the parts that are not guids are left out.
        /// </summary>
        public static IList<Guid> RetrieveReferences(string guidReferences)
        {
            var references = new List<Guid>();
            if (string.IsNullOrEmpty(guidReferences))
            {
                return references;
            }
            foreach (string part in guidReferences.Split(s_separators, StringSplitOptions.RemoveEmptyEntries))
            {
                Guid reference;
                if (Guid.TryParse(part, out reference))
                {
                    references.Add(reference);
                }
            }
            return references;
        }
    }
}
