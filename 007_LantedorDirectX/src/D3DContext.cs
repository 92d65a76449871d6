using Lantedor.Diagnostics.Logging;
using Lantedor.VideoSurveillance.Common.Definitions;
using SharpDX.Direct3D9;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Lantedor.DirectX
{
    /// <summary>
    /// Provide an entry point for the D3D context.
    /// </summary>
    public class D3DContext : ID3DContext
    {
        #region Constants

        /// <summary>
        /// The default adapter value.
        /// </summary>
        public const int DEFAULT_ADAPTER = -1;

        #endregion

        #region Fields

        private readonly List<DeviceEntry> m_devices = new List<DeviceEntry>();
        private readonly Direct3DEx m_d3dContext = new Direct3DEx();
        private readonly Mutex m_mutex = new Mutex();
        private readonly object m_deviceAcquisitionLock = new object();

        private bool m_disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="D3DContext"/> class.
        /// </summary>
        public D3DContext()
        {
            Logger = GlobalLogManager.CreateInstanceLogger(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of adapters present on the host.
        /// </summary>
        public int AdapterCount
        {
            get
            {
                return m_d3dContext.AdapterCount;
            }
        }

        private ILogger Logger { get; }

        #endregion


        #region Methods

        private class DeviceEntry
        {
            public int Adapter { get; set; }

            public D3DDevice Device { get; set; }
        }

        /// <summary>
        /// Get an adapter's graphic device native pointer.
        /// </summary>
        /// <param name="adapterOrdinal">The adapter's ordinal.</param>
        /// <returns>An adapter's graphic device native pointer.</returns>
        public IntPtr GetDevicePointer(int adapterOrdinal)
        {
            return GetDevice(adapterOrdinal).GetNativePointer();
        }

        /// <summary>
        /// Get an adapter's graphic device native pointer.
        /// </summary>
        /// <param name="adapterName">The adapter's screen name.</param>
        /// <returns>An adapter's graphic device native pointer.</returns>
        public IntPtr GetDevicePointer(string adapterName)
        {
            return GetDevice(adapterName).GetNativePointer();
        }

        /// <summary>
        /// Get an adapter's graphic device.
        /// </summary>
        /// <param name="adapterOrdinal">The adapter's ordinal.</param>
        /// <returns>An adapter's graphic device.</returns>
        public ID3DDevice GetDevice(int adapterOrdinal)
        {
            lock (m_deviceAcquisitionLock)
            {
                var existing = m_devices.FirstOrDefault(e => e.Adapter == adapterOrdinal);

                if (existing != null)
                {
                    return existing.Device;
                }

                return CreateDeviceForAdapter(adapterOrdinal, IntPtr.Zero, true);
            }
        }

        /// <summary>
        /// Get an adapter's graphic device.
        /// </summary>
        /// <param name="adapterName">The adapter's screen name.</param>
        /// <returns>An adapter's graphic device.</returns>
        public ID3DDevice GetDevice(string adapterName)
        {
            int adapterOrdinal = AdapterOrdinalFromName(adapterName);
            return GetDevice(adapterOrdinal);
        }

        /// <summary>
        /// Gets the adapter's graphic device.
        /// </summary>
        /// <param name="hwnd">The window handle and determines the monitor.</param>
        /// <returns>The adapter's graphic device.</returns>
        public ID3DDevice GetDevice(IntPtr hwnd)
        {
            var name = Screen.FromHandle(hwnd).DeviceName;
            int adapterOrdinal = AdapterOrdinalFromName(name);
            return GetDevice(adapterOrdinal);
        }

        /// <summary>
        /// Gets the Display name from the window handle.
        /// </summary>
        public static string GetDisplayName(IntPtr hwnd)
        {
            if (hwnd != IntPtr.Zero)
            {
                return Screen.FromHandle(hwnd).DeviceName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Get an adapter's ordinal from its device name.
        /// </summary>
        /// <param name="adapterName">The adapter's device name.</param>
        /// <returns>An adapter's ordinal.</returns>
        /// <exception cref="ArgumentException">No adapter is matched.</exception>
        public int AdapterOrdinalFromName(string adapterName)
        {
            // There should be a 1:1 mapping - only one adapter per device name.
            var adapters = Enumerable.Range(0, m_d3dContext.AdapterCount).Where(identifier => m_d3dContext.GetAdapterIdentifier(identifier).DeviceName == adapterName).ToList();
            if (!adapters.Any()) {
                throw new ArgumentException("No adapter corresponds to the supplied device name", nameof(adapterName));
            }
            return adapters.First();
        }

        /// <summary>
        /// Returns an adapter's device name from a given adapter ordinal.
        /// </summary>
        /// <param name="adapterOrdinal">The adapter's ordinal.</param>
        /// <returns>An adapter's device name.</returns>
        public string AdapterNameFromOrdinal(int adapterOrdinal)
        {
            return m_d3dContext.GetAdapterIdentifier(adapterOrdinal).DeviceName;
        }

        /// <summary>
        /// Get an adapter's graphic device.
        /// </summary>
        /// <param name="adapter"> Adapter identifier</param>
        /// <returns>An adapter's graphic device.</returns>
        public ID3DDevice CreateDeviceForAdapter(int adapter)
        {
            return CreateDeviceForAdapter(adapter, IntPtr.Zero, false);
        }

        /// <summary>
        /// Create a new <see cref="ID3DDevice"/> for a specific window handle.
        /// </summary>
        /// <param name="hWnd">Window handle for which the device will be created on</param>
        /// <returns>The created device.</returns>
        public ID3DDevice CreateDeviceForAdapter(IntPtr hWnd)
        {
            int adapter;
            if (hWnd == IntPtr.Zero)
            {
                hWnd = IntPtr.Zero;
                adapter = 0;
                Logger.TraceInformation("Using default graphics adapter since no window and no adapter were specified.");
            }
            else
            {
                string name = GetDisplayName(hWnd);
                adapter = AdapterOrdinalFromName(name);
            }

            return CreateDeviceForAdapter(adapter, hWnd, false);
        }

        /// <summary>
        /// Get an adapter's graphic device.
        /// </summary>
        /// <param name="adapter">Adapter identifier.</param>
        /// <param name="hwnd">Window handle.</param>
        /// <param name="pool">Put the new device in the context's pool of devices.</param>
        /// <returns>An adapter's graphic device.</returns>
        private ID3DDevice CreateDeviceForAdapter(int adapter, IntPtr hwnd, bool pool)
        {
            var presentParam = new PresentParameters
            {
                BackBufferCount = 1,
                BackBufferHeight = 1,
                BackBufferWidth = 1,
                BackBufferFormat = Format.X8R8G8B8,
                SwapEffect = SwapEffect.Discard,
                Windowed = true,
                PresentFlags = PresentFlags.Video
            };

            var deviceNative = new DeviceEx(m_d3dContext, adapter, DeviceType.Hardware, hwnd, CreateFlags.MultiThreaded | CreateFlags.FpuPreserve | CreateFlags.HardwareVertexProcessing, new[] { presentParam }, new DisplayModeEx[0]);
            var result = new D3DDevice(deviceNative);

            Logger.TraceInformation("Creation of a new D3D device. Adapter ordinal is: {0}. Adapter count: {1}", adapter, m_d3dContext.AdapterCount);

            if (pool)
            {
                m_devices.Add(new DeviceEntry { Adapter = adapter, Device = result });
            }

            return result;
        }

        /// <summary>
        /// Returns the native pointer of the native Direct3D Context.
        /// </summary>
        /// <returns>Returns the native pointer of the native Direct3D Context.</returns>
        public IntPtr GetD3DNativeContextPointer()
        {
            return m_d3dContext.NativePointer;
        }

        /// <summary>
        /// Locks the Direct3D context.
        /// </summary>
        public void LockD3D()
        {
            m_mutex.WaitOne();
        }

        /// <summary>
        /// Unlocks the Direct3D context.
        /// </summary>
        public void UnlockD3D()
        {
            m_mutex.ReleaseMutex();
        }

        #endregion

        #region IDisposable members

        void IDisposable.Dispose()
        {
            if (!m_disposed)
            {
                Logger?.Dispose();
                foreach (var entry in m_devices)
                {
                    entry.Device.Dispose();
                }

                m_d3dContext?.Dispose();
                m_mutex?.Dispose();

                m_disposed = true;
            }
        }

        #endregion
    }
}
