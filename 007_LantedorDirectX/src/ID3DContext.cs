using System;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace Lantedor.DirectX
{
    /// <summary>
    /// Public interface for creating D3D devices and querying for adapter information.
    /// </summary>
    public interface ID3DContext : IDisposable
    {
        /// <summary>
        /// Gets the number of adapters attached to the system.
        /// </summary>
        int AdapterCount { get; }

        /// <summary>
        /// Gets an adapter's native device pointer.
        /// </summary>
        /// <param name="adapterOrdinal">The adapter's ordinal.</param>
        /// <returns>An adapter's native device pointer.</returns>
        IntPtr GetDevicePointer(int adapterOrdinal);

        /// <summary>
        /// Gets an adapter's native device pointer.
        /// </summary>
        /// <param name="adapterName">The adapter's screen device name.</param>
        /// <returns>An adapter's native device pointer.</returns>
        IntPtr GetDevicePointer(string adapterName);

        /// <summary>
        /// Gets the adapter's graphic device.
        /// </summary>
        /// <param name="adapterName">The adapter's screen name.</param>
        /// <returns>The adapter's graphic device.</returns>
        ID3DDevice GetDevice(string adapterName);

        /// <summary>
        /// Gets the adapter's graphic device.
        /// </summary>
        /// <param name="hwnd">The window handle and determines the monitor.</param>
        /// <returns>The adapter's graphic device.</returns>
        ID3DDevice GetDevice(IntPtr hwnd);

        /// <summary>
        /// Get an adapter's ordinal from its device name.
        /// </summary>
        /// <param name="adapterName">The adapter's device name.</param>
        /// <returns>An adapter's ordinal.</returns>
        int AdapterOrdinalFromName(string adapterName);

        /// <summary>
        /// Returns an adapter's device name from a given adapter ordinal.
        /// </summary>
        /// <param name="adapterOrdinal">The adapter's ordinal.</param>
        /// <returns>An adapter's device name.</returns>
        string AdapterNameFromOrdinal(int adapterOrdinal);

        /// <summary>
        /// Creates a device on a specific adapter.
        /// </summary>
        /// <param name="adapter">Adapter identifier</param>
        /// <returns>The created <see cref="ID3DDevice"/>.</returns>
        ID3DDevice CreateDeviceForAdapter(int adapter);

        /// <summary>
        /// Creates a device for a specific window handle.
        /// </summary>
        /// <param name="hwnd">Window handle.</param>
        /// <returns>The created <see cref="ID3DDevice"/>.</returns>
        ID3DDevice CreateDeviceForAdapter(IntPtr hwnd);
    }
}
