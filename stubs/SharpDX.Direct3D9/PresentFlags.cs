// Stand-in for SharpDX.Direct3D9 (not served): present flags.
using System;

namespace SharpDX.Direct3D9
{
    [Flags]
    public enum PresentFlags
    {
        None = 0,
        Video = 16,
    }
}
