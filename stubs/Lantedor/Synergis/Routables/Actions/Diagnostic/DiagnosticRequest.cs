// Stand-in for the framework's diagnostic messages (the framework assembly is not here): asks a role to diagnose an
// entity it supervises.
using System;
using System.Runtime.Serialization;

namespace Lantedor.Synergis.Routables.Actions.Diagnostic
{
    [DataContract]
    public class DiagnosticRequest
    {
        public DiagnosticRequest(Guid entity)
        {
            Entity = entity;
        }

        [DataMember]
        public Guid Entity { get; set; }
    }
}
