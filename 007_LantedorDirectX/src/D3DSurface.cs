using SharpDX.Direct3D9;
using System;
using System.Runtime.InteropServices;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace Lantedor.DirectX
{
    /// <summary>
    /// A direct3d surface.
    /// Manages the surface object lifespan.
    /// </summary>
    public class D3DSurface : ID3DSurface
    {
        private readonly DeviceEx m_device;
        private readonly int m_height;
        private readonly IntPtr m_sharedHandle;
        private readonly Surface m_surface;
        private readonly int m_width;
        private bool m_disposed;
        private Surface m_offscreenCopySurface;

        // This texture is private to the dll and for shared surface only. This is used preventing the RenderTarget Texture automatic garbage collection.
        private readonly Texture m_texture;

        /// <summary>
        /// Initializes a new instance of the <see cref="D3DSurface"/> class.
        /// </summary>
        /// <param name="device">Direct3D device used to create the surface</param>
        /// <param name="surface">Surface object</param>
        /// <param name="width">Surface width (in pixels)</param>
        /// <param name="height">Surface height (in pixels)</param>
        /// <param name="texture">the texture use by surface with rendering from texture</param>
        /// <param name="sharedHandle">Handle for the surface if it is shared</param>
        public D3DSurface(DeviceEx device, Surface surface, int width, int height, Texture texture = null, IntPtr sharedHandle = default(IntPtr))
        {
            m_texture = texture;
            m_surface = surface;
            m_device = device;
            m_width = width;
            m_height = height;
            m_sharedHandle = sharedHandle;
        }

        /// <summary>
        /// Returns device pointer used to create this surface
        /// </summary>
        public IntPtr CreationDevicePointer => m_device.NativePointer;

        /// <summary>
        /// Surface height (in pixels)
        /// </summary>
        public int Height => m_height;

        /// <summary>
        /// Returns the surface's shared handle. 
        /// This method retrieves a valid handle only for shared surfaces and only when it is shared by another component.
        /// To retrieve the handle of a private surface, use QueryInterface.
        /// </summary>
        public IntPtr SharedHandle => m_sharedHandle;

        /// <summary>
        /// wrapped sharpdx surface
        /// </summary>
        public Surface SharpDXSurface => m_surface;

        /// <summary>
        /// Returns surface pointer
        /// </summary>
        public IntPtr SurfacePointer => m_surface.NativePointer;

        /// <summary>
        /// Returns texture pointer
        /// </summary>
        public IntPtr TexturePointer => m_texture.NativePointer;

        /// <summary>
        /// Surface width (in pixels)
        /// </summary>
        public int Width => m_width;

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            if (!m_disposed)
            {
                m_disposed = true;

                // Needed only for RENDER TARGET SURFACE
                if (m_texture != null)
                {
                    m_texture.Dispose();
                }

                if (m_offscreenCopySurface != null)
                {
                    m_offscreenCopySurface.Dispose();
                }

                m_surface.Dispose();
            }
        }

        /// <summary>
        /// Create a surface object
        /// </summary>
        /// <param name="width">Surface width (in pixels)</param>
        /// <param name="height">Surface height (in pixels)</param>
        /// <param name="d3dDevicePointer">Direct3D device pointer</param>
        /// <returns>D3DSurface object</returns>
        public static D3DSurface CreatePrivate(int width, int height, IntPtr d3dDevicePointer)
        {
            // Get a new sharpdx direct3d device from the shared device
            var device = new DeviceEx(d3dDevicePointer);

            // Create a new surface
            var surface = Surface.CreateRenderTarget(device, width, height, Format.X8R8G8B8, MultisampleType.None, 0, true);

            return new D3DSurface(device, surface, width, height);
        }

        /// <summary>
        /// Create a surface object from a texture
        /// </summary>
        /// <param name="width">Surface width (in pixels)</param>
        /// <param name="height">Surface height (in pixels)</param>
        /// <param name="d3dDevicePointer">Direct3D device pointer</param>
        /// <returns>D3DSurface object</returns>
        public static D3DSurface CreatePrivateFromTexture(int width, int height, IntPtr d3dDevicePointer)
        {
            // Get a new sharpdx direct3d device from the shared device
            var device = new DeviceEx(d3dDevicePointer);

            var texture = new Texture(device, width, height, 1, Usage.RenderTarget, Format.X8R8G8B8, Pool.Default);

            // Get the texture surface
            var textureSurface = texture.GetSurfaceLevel(0);

            return new D3DSurface(device, textureSurface, width, height, texture);
        }

        /// <summary>
        /// Create a shared surface object
        /// </summary>
        /// <param name="width">Surface width (in pixels)</param>
        /// <param name="height">Surface height (in pixels)</param>
        /// <param name="d3dDevicePointer">Direct3D device pointer</param>
        /// <returns>D3DSurface object</returns>
        public static D3DSurface CreateShared(int width, int height, IntPtr d3dDevicePointer)
        {
            // Get a new sharpdx direct3d device from the shared device
            var device = new DeviceEx(d3dDevicePointer);

            // The pointer to our new shared handle
            var sharedHandle = IntPtr.Zero;

            // Create a new surface
            var surface = Surface.CreateRenderTarget(device, width, height, Format.X8R8G8B8, MultisampleType.None, 0, true, ref sharedHandle);

            if (sharedHandle == IntPtr.Zero)
            {
                throw new InvalidOperationException("Could not create a shared Direct3D surface");
            }

            return new D3DSurface(device, surface, width, height, sharedHandle: sharedHandle);
        }

        /// <summary>
        /// Open a shared surface and returns the corresponding D3DSurface object
        /// </summary>
        /// <param name="width">Surface width (in pixels)</param>
        /// <param name="height">Surface height (in pixels)</param>
        /// <param name="d3dDevicePointer">Direct3D device pointer</param>
        /// <param name="sharedHandle">Shared handle</param>
        /// <returns>
        /// Returns D3DSurface object
        /// </returns>
        public static D3DSurface OpenShared(int width, int height, IntPtr d3dDevicePointer, IntPtr sharedHandle)
        {
            // Get a new sharpdx direct3d device from the shared device
            var device = new DeviceEx(d3dDevicePointer);

            var surface = Surface.CreateRenderTarget(device, width, height, Format.X8R8G8B8, MultisampleType.None, 0, true, ref sharedHandle);

            return new D3DSurface(device, surface, width, height, sharedHandle: sharedHandle);
        }

        /// <summary>
        /// Copy the current instance of surface to another surface
        /// </summary>
        /// <param name="destination">Another surface</param>
        public void CopyTo(ID3DSurface destination)
        {
            if (m_width != destination.Width || m_height != destination.Height)
            {
                throw new InvalidOperationException("Source and destination dimensions differ");
            }

            var destinationD3DSurface = (D3DSurface)destination;
            m_device.StretchRectangle(m_surface, destinationD3DSurface.m_surface, TextureFilter.Point);
        }

        /// <summary>
        /// Native memory copy.
        /// </summary>
        /// <param name="dest">Destination address.</param>
        /// <param name="src">Source address.</param>
        /// <param name="count">Number of bytes to copy.</param>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr memcpy(IntPtr dest, IntPtr src, UIntPtr count);

        /// <summary>
        /// Copies a locked pixel surface bytes to the supplied buffer.
        /// WARNING: Use when you need to transfer the frame to system memory ONLY. 
        /// Copying frames to system memory is very costly and should be avoided. Use shared surfaces if possible!
        /// </summary>
        /// <param name="buffer">Destination buffer. The buffer must be at least of the size of frame</param>      
        /// <param name="size">Destination buffer size. This is used to prevent memory corruption. if the buffer is not at least the size of the frame, the operation will fail.</param> 
        public void CopyTo(IntPtr buffer, int size)
        {
            int numberOfBytesToCopy = m_width * m_height * 4;
            if (size < numberOfBytesToCopy)
            {
                throw new InvalidOperationException("Supplied byte array is too small for the size of the frame");
            }

            // The offscreen surface is a CPU accessible surface on which we will copy the source surface to read and copy the data
            if (m_offscreenCopySurface == null)
            {
                m_offscreenCopySurface = Surface.CreateOffscreenPlain(m_device, m_width, m_height, Format.X8R8G8B8, Pool.SystemMemory);
            }

            //copy the source surface to the offscreen surface using GPU
            m_device.GetRenderTargetData(m_surface, m_offscreenCopySurface);

            //read the source surface data using CPU
            var locked = m_offscreenCopySurface.LockRectangle(LockFlags.ReadOnly);

            try
            {
                int rowBytes = m_width * 4;
                for (int row = 0; row < m_height; row++)
                {
                    memcpy(IntPtr.Add(buffer, row * rowBytes), IntPtr.Add(locked.DataPointer, row * locked.Pitch), (UIntPtr)(ulong)rowBytes);
                }
            }
            finally
            {
                m_offscreenCopySurface.UnlockRectangle();
            }
        }
    }
}
