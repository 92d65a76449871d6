// Stand-in for SharpDX.Direct3D9 (not served): filters of a stretched copy.
namespace SharpDX.Direct3D9
{
    public enum TextureFilter
    {
        None = 0,
        Point = 1,
        Linear = 2,
    }
}
