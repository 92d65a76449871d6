namespace Lantedor.StreamManagement
{
    using System;

    /// <summary>
    /// Represents a date time range with more precision on the timestamp RTP.
    /// </summary>
    public interface IPrecisionDateTimeRange : IDateTimeRange, IEquatable<IPrecisionDateTimeRange>
    {
        /// <summary>
        /// Gets or sets the start RTP time-stamp.
        /// </summary>
        uint? StartRtpTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the stop RTP time-stamp.
        /// </summary>
        uint? StopRtpTimestamp { get; set; }
    }
}
