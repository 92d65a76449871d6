using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Event arguments specifically for decryption statistics notification.
    /// </summary>
    public sealed class DecryptionStatisticsReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the % of the decryption completed (as a percentage value unit is 1/1000 of a percent. eg. 1,1%=1100).
        /// </summary>
        public double DecryptionPercentComplete
        {
            // The documented unit is 1/1000 of a percent, so 1.1% is stored as 1100 and 100% as
            // 100000.
            get;
            private set;
        }

        /// <summary>
        /// Constructs a copy a another DecryptionStatisticsReceivedEventArgs instance.
        /// </summary>
        /// <param name="args">Instance to copy.</param>
        public DecryptionStatisticsReceivedEventArgs(DecryptionStatisticsReceivedEventArgs args) :
            this(args.DecryptionPercentComplete)
        {
        }

        /// <summary>
        /// Constructs a new instance of this object.
        /// </summary>
        /// <param name="percentComplete">The percentage of completion for this export (as an integer unit is 1/1000 of a percent. eg. 1,1%=1100)).</param>
        public DecryptionStatisticsReceivedEventArgs(double percentComplete)
        {
            // The value is stored unscaled, in 1/1000ths of a percent.
            DecryptionPercentComplete = percentComplete;
        }
    }
}
