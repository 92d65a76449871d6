using System;

namespace Lantedor.DirectX
{
    /// <summary>
    /// An adapter's Direct3D graphic device.
    /// </summary>
    public interface ID3DDevice : IDisposable
    {
        /// <summary>
        /// Returns a native device object.
        /// </summary>
        /// <returns>A native device object.</returns>
        IntPtr GetNativePointer();
    }
}
