// Stand-in for SharpDX.Direct3D9 (not served): resource usage flags.
using System;

namespace SharpDX.Direct3D9
{
    [Flags]
    public enum Usage
    {
        None = 0,
        RenderTarget = 1,
        Dynamic = 512,
    }
}
