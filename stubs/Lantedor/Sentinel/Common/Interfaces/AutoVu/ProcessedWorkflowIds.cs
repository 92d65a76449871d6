// Stand-in for the LPR contracts (not available here): the workflows a hit went through (its processed flags).
using System;

namespace Lantedor.Sentinel.Common.Interfaces.AutoVu
{
    [Flags]
    public enum ProcessedWorkflowIds
    {
        None = 0,
        PostMatchManuallyVerified = 0x10
    }
}
