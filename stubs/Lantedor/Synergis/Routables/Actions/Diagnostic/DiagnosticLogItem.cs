// Stand-in for the framework's diagnostic messages (the framework assembly is not here): one line of an entity's diagnosis.
using System.Runtime.Serialization;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions.Diagnostic
{
    [DataContract]
    public class DiagnosticLogItem
    {
        public DiagnosticLogItem(string message, Result result)
            : this(message, result, null)
        {
        }

        public DiagnosticLogItem(string message, Result result, string details)
        {
            Message = message;
            Result = result;
            Details = details;
        }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public Result Result { get; set; }

        [DataMember]
        public string Details { get; set; }
    }
}
