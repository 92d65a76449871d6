using Lantedor.VideoSurveillance.Common.Definitions;
using SharpDX.Direct3D9;
using System;

namespace Lantedor.DirectX
{
    /// <summary>
    /// Represents an adapter's Direct3D graphic device.
    /// </summary>
    internal class D3DDevice : ID3DDevice
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="D3DDevice"/> class.
        /// </summary>
        /// <param name="nativeDevice">An already initialized native device object.</param>
        internal D3DDevice(DeviceEx nativeDevice)
        {
            Guard.ArgumentNotNull(nativeDevice, nameof(nativeDevice));
            NativeDevice = nativeDevice;
        }

        /// <summary>
        /// Gets the actual D3D grapihc device.
        /// </summary>
        public DeviceEx NativeDevice { get; }

        /// <summary>
        /// Disposes of the device object.
        /// </summary>
        public void Dispose()
        {
            NativeDevice.Dispose();
        }

        /// <summary>
        /// Returns a native device object.
        /// </summary>
        /// <returns>A native device object.</returns>
        public IntPtr GetNativePointer()
        {
            return NativeDevice.NativePointer;
        }
    }
}
