// Stand-in for SharpDX.Direct3D9 (not served): a full-screen display mode (only windowed devices are made here).
namespace SharpDX.Direct3D9
{
    public class DisplayModeEx
    {
        public int Width;
        public int Height;
        public int RefreshRate;
        public Format Format;
    }
}
