using System;

namespace Lantedor.StreamManagement.Admittance
{
    /// <summary>
    /// Tells a bandwidth control strategy that a bandwidth limit was crossed or cleared.
    /// </summary>
    public class BandwidthLimitEventArgs : EventArgs
    {
    }
}
