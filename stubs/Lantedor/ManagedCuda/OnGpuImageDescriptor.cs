// Stand-in for the product's CUDA kernel library (not here): an image in device memory, its planes one after the
// other, rows Pitch bytes apart.
using System;
using Lantedor.Media.Common;

namespace Lantedor.ManagedCuda
{
    public sealed class OnGpuImageDescriptor
    {
        public OnGpuImageDescriptor(UIntPtr devicePointer, VideoFrameFormat format, Resolution resolution, int pitch)
        {
            DevicePointer = devicePointer;
            Format = format;
            Resolution = resolution;
            Pitch = pitch;
        }

        public UIntPtr DevicePointer { get; }

        public VideoFrameFormat Format { get; }

        public Resolution Resolution { get; }

        public int Pitch { get; }
    }
}
