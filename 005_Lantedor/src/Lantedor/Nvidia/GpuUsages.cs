/*
 * Plain property holders: one carries GPU load and memory-use figures, the other a device's name,
 * total memory and CUDA compute capability.
 */
using System;

namespace Lantedor.Nvidia
{
    public class GpuUsages
    {
        public int MemoryUsed { get; set; }
        public int GpuLoad { get; set; }
        public int MemoryControllerLoad { get; set; }
        public int VideoEngineLoad { get; set; }
    }

    public class GpuDeviceDescription
    {
        public string GpuName { get; set; }
        public Int64 TotalMemory { get; set; }
        public int CudaCapabilityMajor { get; set; }
        public int CudaCapabilityMinor { get; set; }
    }
}
