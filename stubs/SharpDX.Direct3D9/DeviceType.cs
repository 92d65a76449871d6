// Stand-in for SharpDX.Direct3D9 (not served): the device kinds the code asks for.
namespace SharpDX.Direct3D9
{
    public enum DeviceType
    {
        Hardware = 1,
        Reference = 2,
        Software = 3,
    }
}
