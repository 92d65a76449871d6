// Stand-in for the framework's performance counters (the framework assembly is not here; Windows performance counters
// are not either): one measured value reported in a status.
using System.Runtime.Serialization;

namespace Lantedor.Diagnostics.Performance
{
    [DataContract]
    public class PerformanceResult
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public double Value { get; set; }

        public override string ToString()
        {
            return Name + ": " + Value;
        }
    }
}
