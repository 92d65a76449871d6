// Stand-in for the framework's CUDA context reference contract (not available here): what the CUDA kernels need of
// a context.
using System;

namespace Lantedor.Nvidia
{
    public interface ILantedorNvidiaCudaContextReference : IDisposable
    {
        IntPtr CudaContext { get; }

        int CudaDeviceId { get; }
    }
}
