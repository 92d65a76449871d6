// Stand-in for SharpDX.Direct3D9 (not served): query kinds.
namespace SharpDX.Direct3D9
{
    public enum QueryType
    {
        Event = 8,
    }
}
