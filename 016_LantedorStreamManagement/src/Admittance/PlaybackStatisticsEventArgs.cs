using System;

namespace Lantedor.StreamManagement.Admittance
{
    /// <summary>
    /// Asks the listeners for new playback statistics.
    /// </summary>
    public class PlaybackStatisticsEventArgs : EventArgs
    {
    }
}
