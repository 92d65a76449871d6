// Stand-in for SharpDX.Direct3D9 (not served): memory pools.
namespace SharpDX.Direct3D9
{
    public enum Pool
    {
        Default = 0,
        Managed = 1,
        SystemMemory = 2,
    }
}
