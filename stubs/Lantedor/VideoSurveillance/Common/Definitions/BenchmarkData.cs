// Stand-in for the framework's benchmark definitions (the framework assembly is not here): the stored result of a
// benchmark, written and read as XML.
namespace Lantedor.VideoSurveillance.Common.Definitions
{
    public class BenchmarkData
    {
        public BenchmarkData()
        {
        }

        public BenchmarkData(BenchmarkDataPoint[] dataPoints, HardwareConfiguration configuration)
        {
            DataPoints = dataPoints;
            Configuration = configuration;
        }

        public BenchmarkDataPoint[] DataPoints { get; set; }

        public HardwareConfiguration Configuration { get; set; }
    }
}
