// Stand-in for the product's CUDA kernel library (not here): the NV12 to ARGB kernel. There is no GPU here: the
// stand-in CUDA device keeps its memory in the process, so the kernel runs its BT.601 conversion on the CPU over
// those device pointers.
using System;
using Lantedor.Media.Common;
using Lantedor.Nvidia;

namespace Lantedor.ManagedCuda
{
    public sealed class NV12ToARGBDrvKernel : IDisposable
    {
        private ILantedorNvidiaCudaContextReference m_context;

        public NV12ToARGBDrvKernel(string name, ILantedorNvidiaCudaContextReference context, Resolution resolution)
        {
            Guard.ArgumentNotNull(context, nameof(context));
            Name = name;
            Resolution = resolution;
            m_context = context;
        }

        public string Name { get; }

        public Resolution Resolution { get; }

        /// <summary>
        /// Converts the NV12 source into 32-bit pixels (bytes B, G, R, A) of the destination, the size of the smaller.
        /// </summary>
        public unsafe void Execute(OnGpuImageDescriptor source, OnGpuImageDescriptor destination, IntPtr stream)
        {
            if (m_context == null)
            {
                throw new ObjectDisposedException(nameof(NV12ToARGBDrvKernel));
            }
            if (source.Format != VideoFrameFormat.NV12 || destination.Format != VideoFrameFormat.ARGB)
            {
                throw new NotSupportedException("The kernel converts NV12 to ARGB");
            }
            // The context must still be alive for a launch.
            IntPtr context = m_context.CudaContext;
            int width = Math.Min(source.Resolution.Width, destination.Resolution.Width);
            int height = Math.Min(source.Resolution.Height, destination.Resolution.Height);
            byte* luma = (byte*)source.DevicePointer.ToPointer();
            byte* chroma = luma + (long)source.Pitch * source.Resolution.Height;
            byte* output = (byte*)destination.DevicePointer.ToPointer();
            for (int y = 0; y < height; y++)
            {
                byte* row = output + (long)y * destination.Pitch;
                for (int x = 0; x < width; x++)
                {
                    int c = luma[(long)y * source.Pitch + x] - 16;
                    byte* uv = chroma + (long)(y / 2) * source.Pitch + (x & ~1);
                    int d = uv[0] - 128;
                    int e = uv[1] - 128;
                    row[4 * x] = Clamp((298 * c + 516 * d + 128) >> 8);
                    row[4 * x + 1] = Clamp((298 * c - 100 * d - 208 * e + 128) >> 8);
                    row[4 * x + 2] = Clamp((298 * c + 409 * e + 128) >> 8);
                    row[4 * x + 3] = 255;
                }
            }
        }

        private static byte Clamp(int value)
        {
            return (byte)(value < 0 ? 0 : value > 255 ? 255 : value);
        }

        public void Dispose()
        {
            m_context?.Dispose();
            m_context = null;
        }
    }
}
