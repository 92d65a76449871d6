// Stand-in for SharpDX.Direct3D9 (not served): the memory of one surface, shared by every surface object that
// refers to it and freed with the last of them.
using System;
using System.Runtime.InteropServices;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// Only A8R8G8B8, X8R8G8B8, L16 and L8 surfaces can be made; any other format throws
    /// NotSupportedException, where Direct3D supports many more.
    /// </summary>
    internal sealed class PixelBuffer
    {
        private int m_references = 1;

        public PixelBuffer(int width, int height, Format format)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(width), "A surface needs a positive size");
            }
            Width = width;
            Height = height;
            Format = format;
            BytesPerPixel = GetBytesPerPixel(format);
            Pitch = (width * BytesPerPixel + 3) & ~3;
            Data = Marshal.AllocHGlobal(Pitch * height);
            Marshal.Copy(new byte[Pitch * height], 0, Data, Pitch * height);
        }

        public int Width { get; }

        public int Height { get; }

        public Format Format { get; }

        public int BytesPerPixel { get; }

        public int Pitch { get; }

        public IntPtr Data { get; private set; }

        public bool Locked { get; set; }

        public PixelBuffer AddRef()
        {
            lock (this)
            {
                m_references++;
            }
            return this;
        }

        public void Release()
        {
            lock (this)
            {
                if (--m_references == 0)
                {
                    Marshal.FreeHGlobal(Data);
                    Data = IntPtr.Zero;
                }
            }
        }

        private static int GetBytesPerPixel(Format format)
        {
            switch (format)
            {
                case Format.A8R8G8B8:
                case Format.X8R8G8B8:
                    return 4;
                case Format.L16:
                    return 2;
                case Format.L8:
                    return 1;
                default:
                    throw new NotSupportedException("Unsupported surface format " + format);
            }
        }
    }
}
