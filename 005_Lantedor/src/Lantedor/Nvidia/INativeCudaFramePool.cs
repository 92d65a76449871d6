using System;
using Lantedor.Media.Common;

namespace Lantedor.Nvidia
{
    /// <summary>
    /// Hands out CUDA frames to a decoder.
    /// </summary>
    public interface INativeCudaFramePool : IDisposable
    {
        INativeCudaFrame GetNativeCudaFrame(Resolution resolution);
    }
}
