namespace Lantedor.Platform.Windows.Controls.Timeline
{
    /// <summary>
    /// A spacing of the timeline's ticks: the time between two ticks, and every how many ticks a major (longer) tick comes.
    /// </summary>
    public class TickInterval
    {
        public TickInterval(int milliSec, int majorTick)
        {
            MilliSec = milliSec;
            MajorTick = majorTick;
        }

        public int MilliSec { get; }

        /// <summary>
        /// 0 for no major ticks.
        /// </summary>
        public int MajorTick { get; }
    }
}
