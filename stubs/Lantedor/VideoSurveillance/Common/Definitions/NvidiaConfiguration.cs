// Stand-in for the framework's benchmark definitions (the framework assembly is not here): the NVIDIA driver and boards
// a benchmark ran on.
using System.Linq;

namespace Lantedor.VideoSurveillance.Common.Definitions
{
    public class NvidiaConfiguration
    {
        public NvidiaConfiguration()
        {
        }

        public NvidiaConfiguration(string driver, string[] gpuNames)
        {
            Driver = driver;
            GpuNames = gpuNames;
        }

        public string Driver { get; set; }

        public string[] GpuNames { get; set; }

        public override bool Equals(object obj)
        {
            return obj is NvidiaConfiguration other
                && other.Driver == Driver
                && (other.GpuNames ?? new string[0]).SequenceEqual(GpuNames ?? new string[0]);
        }

        public override int GetHashCode() => Driver?.GetHashCode() ?? 0;
    }
}
