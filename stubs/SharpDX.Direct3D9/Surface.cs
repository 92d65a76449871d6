// Stand-in for SharpDX.Direct3D9 (not served): a surface whose pixels are held in memory.
using System;
using System.Collections.Generic;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// Pool, multisampling, the lockable flag and the lock flags are ignored, so every surface can
    /// be locked, unlike Direct3D, where a render target made without lockable refuses
    /// LockRectangle; a shared handle is the creating surface's table pointer, which only this
    /// process can open, not a handle another process could open as with Direct3D 9Ex.
    /// </summary>
    public class Surface : CppObject
    {
        private static readonly Dictionary<IntPtr, PixelBuffer> s_sharedBuffers = new Dictionary<IntPtr, PixelBuffer>();

        private PixelBuffer m_buffer;

        /// <summary>
        /// Wraps a surface that exists already, by its native pointer (as SharpDX does); the wrapper holds its own
        /// reference to the surface's memory.
        /// </summary>
        public Surface(IntPtr nativePointer)
            : this(NativeObjectTable.Get<Surface>(nativePointer).Buffer.AddRef())
        {
        }

        internal Surface(PixelBuffer buffer)
        {
            m_buffer = buffer;
            NativePointer = NativeObjectTable.Add(this);
        }

        internal PixelBuffer Buffer
        {
            get
            {
                if (m_buffer == null)
                {
                    throw new ObjectDisposedException(nameof(Surface));
                }
                return m_buffer;
            }
        }

        public SurfaceDescription Description => new SurfaceDescription { Width = Buffer.Width, Height = Buffer.Height, Format = Buffer.Format };

        public static Surface CreateRenderTarget(Device device, int width, int height, Format format, MultisampleType multisampleType, int multisampleQuality, bool lockable)
        {
            device.CheckAlive();
            return new Surface(new PixelBuffer(width, height, format));
        }

        /// <summary>
        /// A zero handle creates a shared surface and returns its handle; a handle of a shared surface opens that
        /// surface again (its size and format must match).
        /// </summary>
        public static Surface CreateRenderTarget(Device device, int width, int height, Format format, MultisampleType multisampleType, int multisampleQuality, bool lockable, ref IntPtr sharedHandle)
        {
            device.CheckAlive();
            lock (s_sharedBuffers)
            {
                if (sharedHandle == IntPtr.Zero)
                {
                    var surface = new Surface(new PixelBuffer(width, height, format));
                    sharedHandle = surface.NativePointer;
                    s_sharedBuffers.Add(sharedHandle, surface.m_buffer);
                    return surface;
                }

                PixelBuffer buffer;
                if (!s_sharedBuffers.TryGetValue(sharedHandle, out buffer) || buffer.Data == IntPtr.Zero)
                {
                    throw new SharpDXException(unchecked((int)0x8876086C), "D3DERR_INVALIDCALL: not a shared surface handle");
                }
                if (buffer.Width != width || buffer.Height != height || buffer.Format != format)
                {
                    throw new SharpDXException(unchecked((int)0x8876086C), "D3DERR_INVALIDCALL: shared surface differs in size or format");
                }
                return new Surface(buffer.AddRef());
            }
        }

        public static Surface CreateOffscreenPlain(Device device, int width, int height, Format format, Pool pool)
        {
            device.CheckAlive();
            return new Surface(new PixelBuffer(width, height, format));
        }

        public DataRectangle LockRectangle(LockFlags flags)
        {
            PixelBuffer buffer = Buffer;
            if (buffer.Locked)
            {
                throw new SharpDXException(unchecked((int)0x8876086C), "D3DERR_INVALIDCALL: surface already locked");
            }
            buffer.Locked = true;
            return new DataRectangle(buffer.Data, buffer.Pitch);
        }

        public void UnlockRectangle()
        {
            PixelBuffer buffer = Buffer;
            if (!buffer.Locked)
            {
                throw new SharpDXException(unchecked((int)0x8876086C), "D3DERR_INVALIDCALL: surface not locked");
            }
            buffer.Locked = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (m_buffer != null)
            {
                lock (s_sharedBuffers)
                {
                    s_sharedBuffers.Remove(NativePointer);
                }
                m_buffer.Release();
                m_buffer = null;
                NativeObjectTable.Remove(NativePointer);
            }
            base.Dispose(disposing);
        }
    }
}
