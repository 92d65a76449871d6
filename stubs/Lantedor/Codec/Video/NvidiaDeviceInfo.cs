// Stand-in for the framework's hardware analysis (the framework assembly is not here): one NVIDIA board with its driver,
// CUDA device and Direct3D adapters.
using System.Collections.Generic;
using Lantedor.Nvidia;

namespace Lantedor.Codec.Video
{
    public class NvidiaDeviceInfo
    {
        public NvidiaDeviceInfo(NvidiaDeviceDescription description, string driver, CudaDevice cudaDevice, IList<int> d3DAdapterIds)
        {
            Description = description;
            Driver = driver;
            CudaDevice = cudaDevice;
            D3DAdapterIds = d3DAdapterIds;
        }

        public NvidiaDeviceDescription Description { get; }

        public string Driver { get; }

        public CudaDevice CudaDevice { get; }

        public IList<int> D3DAdapterIds { get; }
    }
}
