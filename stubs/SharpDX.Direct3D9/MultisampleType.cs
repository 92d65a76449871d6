// Stand-in for SharpDX.Direct3D9 (not served): multisampling kinds.
namespace SharpDX.Direct3D9
{
    public enum MultisampleType
    {
        None = 0,
    }
}
