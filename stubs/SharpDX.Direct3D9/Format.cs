// Stand-in for SharpDX.Direct3D9 (not served): the pixel formats the code uses, with their Direct3D values.
namespace SharpDX.Direct3D9
{
    public enum Format
    {
        Unknown = 0,
        A8R8G8B8 = 21,
        X8R8G8B8 = 22,
        L8 = 50,
        L16 = 81,
    }
}
