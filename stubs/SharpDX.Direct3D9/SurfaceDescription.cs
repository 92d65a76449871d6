// Stand-in for SharpDX.Direct3D9 (not served): the size and format of a surface or texture level.
namespace SharpDX.Direct3D9
{
    public struct SurfaceDescription
    {
        public int Width;
        public int Height;
        public Format Format;
        public Pool Pool;
        public Usage Usage;
    }
}
