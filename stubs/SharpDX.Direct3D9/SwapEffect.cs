// Stand-in for SharpDX.Direct3D9 (not served): swap effects.
namespace SharpDX.Direct3D9
{
    public enum SwapEffect
    {
        Discard = 1,
        Flip = 2,
        Copy = 3,
    }
}
