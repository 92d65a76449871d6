// Stand-in for the framework's hardware analysis (the framework assembly is not here): an NVIDIA board as the driver
// describes it.
namespace Lantedor.Codec.Video
{
    public class NvidiaDeviceDescription
    {
        public NvidiaDeviceDescription(string gpuName, long totalMemory, int cudaCapabilityMajor, int cudaCapabilityMinor)
        {
            GpuName = gpuName;
            TotalMemory = totalMemory;
            CudaCapabilityMajor = cudaCapabilityMajor;
            CudaCapabilityMinor = cudaCapabilityMinor;
        }

        public string GpuName { get; }

        public long TotalMemory { get; }

        public int CudaCapabilityMajor { get; }

        public int CudaCapabilityMinor { get; }
    }
}
