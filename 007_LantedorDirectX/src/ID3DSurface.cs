using System;

namespace Lantedor.DirectX
{
    /// <summary>
    /// A Direct3D surface.
    /// </summary>
    public interface ID3DSurface : IDisposable
    {
        /// <summary>
        /// Surface width (in pixels)
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Surface height (in pixels)
        /// </summary>
        int Height { get; }
    }
}
