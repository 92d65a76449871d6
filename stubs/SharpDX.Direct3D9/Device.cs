// Stand-in for SharpDX.Direct3D9 (not served): a device that copies surfaces held in memory.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// Copies pixels on the CPU between surfaces held in memory, where Direct3D 9 does this on the
    /// graphics device; devices made through Direct3DEx get an entry in NativeObjectTable until
    /// they are disposed.
    /// </summary>
    public class Device : CppObject
    {
        private readonly bool m_ownsDevice;
        private bool m_disposed;

        /// <summary>
        /// Wraps a device that exists already (as SharpDX does with a native pointer); the wrapper does not
        /// own the device.
        /// </summary>
        public Device(IntPtr nativePointer)
        {
            NativeObjectTable.Get<Device>(nativePointer);
            NativePointer = nativePointer;
        }

        internal Device(Direct3DEx direct3D, int adapter, PresentParameters[] presentParameters)
        {
            direct3D.CheckAdapter(adapter);
            if (presentParameters == null || presentParameters.Length == 0)
            {
                throw new ArgumentException("Present parameters are needed", nameof(presentParameters));
            }
            Adapter = adapter;
            m_ownsDevice = true;
            NativePointer = NativeObjectTable.Add(this);
        }

        public int Adapter { get; }

        internal void CheckAlive()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            NativeObjectTable.Get<Device>(NativePointer);
        }

        /// <summary>
        /// Copies the source surface into the destination, scaled to its size by nearest pixel.
        /// </summary>
        public unsafe void StretchRectangle(Surface sourceSurface, Surface destSurface, TextureFilter filter)
        {
            CheckAlive();
            PixelBuffer source = sourceSurface.Buffer;
            PixelBuffer destination = destSurface.Buffer;
            if (source.BytesPerPixel != destination.BytesPerPixel)
            {
                throw new SharpDXException(unchecked((int)0x8876086C), "D3DERR_INVALIDCALL: formats differ");
            }
            int bytesPerPixel = source.BytesPerPixel;
            // The filter argument is ignored here, unlike Direct3D 9, which applies the filter
            // asked for. Each pixel takes the nearest source pixel instead: with 4 source rows and
            // 2 destination rows, rows 0 and 2 are read.
            for (int y = 0; y < destination.Height; y++)
            {
                byte* sourceRow = (byte*)source.Data + (long)(y * source.Height / destination.Height) * source.Pitch;
                byte* destinationRow = (byte*)destination.Data + (long)y * destination.Pitch;
                for (int x = 0; x < destination.Width; x++)
                {
                    byte* from = sourceRow + (x * source.Width / destination.Width) * bytesPerPixel;
                    for (int b = 0; b < bytesPerPixel; b++)
                    {
                        destinationRow[x * bytesPerPixel + b] = from[b];
                    }
                }
            }
        }

        /// <summary>
        /// Copies a render target into a system-memory surface of the same size and format.
        /// </summary>
        public unsafe void GetRenderTargetData(Surface renderTarget, Surface destSurface)
        {
            CheckAlive();
            PixelBuffer source = renderTarget.Buffer;
            PixelBuffer destination = destSurface.Buffer;
            if (source.Width != destination.Width || source.Height != destination.Height || source.Format != destination.Format)
            {
                throw new SharpDXException(unchecked((int)0x8876086C), "D3DERR_INVALIDCALL: surfaces differ in size or format");
            }
            int rowBytes = source.Width * source.BytesPerPixel;
            for (int y = 0; y < source.Height; y++)
            {
                System.Buffer.MemoryCopy((byte*)source.Data + (long)y * source.Pitch, (byte*)destination.Data + (long)y * destination.Pitch, rowBytes, rowBytes);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (m_ownsDevice && !m_disposed)
            {
                NativeObjectTable.Remove(NativePointer);
            }
            m_disposed = true;
            base.Dispose(disposing);
        }
    }
}
