// Stand-in for SharpDX.Direct3D9 (not served): lock flags.
using System;

namespace SharpDX.Direct3D9
{
    [Flags]
    public enum LockFlags
    {
        None = 0,
        ReadOnly = 16,
        Discard = 8192,
    }
}
