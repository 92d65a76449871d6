// Stand-in for the directory client's incident queries (the framework assembly is not here): a condition on a field of
// an incident's data.
using System.Runtime.Serialization;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.IncidentQuery
{
    [DataContract]
    public class IncidentDataSearchCriterion
    {
        public IncidentDataSearchCriterion(string field, string value, StringSearchMode searchMode)
        {
            Field = field;
            Value = value;
            SearchMode = searchMode;
        }

        [DataMember]
        public string Field { get; private set; }

        [DataMember]
        public string Value { get; private set; }

        [DataMember]
        public StringSearchMode SearchMode { get; private set; }
    }
}
