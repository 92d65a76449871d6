// Stand-in for SharpDX.Direct3D9 (not served): what an adapter reports of itself.
namespace SharpDX.Direct3D9
{
    public class AdapterIdentifier
    {
        public string DeviceName;
    }
}
