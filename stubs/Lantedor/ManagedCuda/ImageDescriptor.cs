// Stand-in for the product's CUDA kernel library (not here): describes images for its kernels.
using System;
using Lantedor.Media.Common;

namespace Lantedor.ManagedCuda
{
    public static class ImageDescriptor
    {
        public static OnGpuImageDescriptor OnGpu(UIntPtr devicePointer, VideoFrameFormat format, Resolution resolution, int pitch)
        {
            return new OnGpuImageDescriptor(devicePointer, format, resolution, pitch);
        }
    }
}
