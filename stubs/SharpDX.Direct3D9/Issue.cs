// Stand-in for SharpDX.Direct3D9 (not served): query issue flags.
namespace SharpDX.Direct3D9
{
    public enum Issue
    {
        End = 1,
        Begin = 2,
    }
}
