// Stand-in for SharpDX.Direct3D9 (not served): device creation flags.
using System;

namespace SharpDX.Direct3D9
{
    [Flags]
    public enum CreateFlags
    {
        None = 0,
        FpuPreserve = 2,
        MultiThreaded = 4,
        HardwareVertexProcessing = 64,
    }
}
