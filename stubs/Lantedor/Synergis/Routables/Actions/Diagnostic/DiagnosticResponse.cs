// Stand-in for the framework's diagnostic messages (the framework assembly is not here): what a role found when it
// diagnosed an entity, line by line.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantedor.Synergis.Routables.Actions.Diagnostic
{
    [DataContract]
    public class DiagnosticResponse
    {
        [DataMember]
        public List<DiagnosticLogItem> LogItems { get; set; } = new List<DiagnosticLogItem>();
    }
}
