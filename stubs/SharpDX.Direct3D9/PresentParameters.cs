// Stand-in for SharpDX.Direct3D9 (not served): the presentation parameters of a device.
namespace SharpDX.Direct3D9
{
    public class PresentParameters
    {
        public int BackBufferWidth;
        public int BackBufferHeight;
        public Format BackBufferFormat;
        public int BackBufferCount;
        public SwapEffect SwapEffect;
        public bool Windowed;
        public PresentFlags PresentFlags;
    }
}
