// Stand-in for the LPR contracts (not available here): what was done to a read after it was taken (its processed flags).
using System;

namespace Lantedor.Synergis.Common.Interfaces.AutoVu
{
    [Flags]
    public enum ReadProcessedFlags
    {
        None = 0,
        WasEdited = 0x20,
        WasManuallyRemoved = 0x40
    }
}
