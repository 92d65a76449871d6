using Lantedor.Net.Streaming;
using Lantedor.Net.Streaming.Rtcp;
using Lantedor.Utils;
using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Playback.Rtcp
{
    /// <summary>
    /// Application defined message send by the archiver if the playback for this unit is not available anymore
    /// </summary>
    public class RtcpUnitPlaybackUnavailableMessage : ApplicationDefined
    {
        /// <summary>
        /// Gets or sets unavailable date time ranges
        /// </summary>
        public List<DateTimeRange> UnavailableRanges { get; private set; }

        /// <summary>
        /// Initialize a new instance of the <see cref="RtcpUnitPlaybackUnavailableMessage"/> class.
        /// </summary>
        /// <param name="ranges">List of time ranges when this unit is unavailable</param>
        public RtcpUnitPlaybackUnavailableMessage(List<DateTimeRange> ranges)
            : base()
        {
            this.SubType = (byte)RtcpApplicationDefined.SubType.UnitPlaybackUnavailable;
            this.Name = RtcpApplicationDefined.Name;
            this.UnavailableRanges = ranges;

            if (ranges.Count > 0)
            {
                // 64 bits for start + 64 bits for end
                this.Data = new byte[ranges.Count * 2 * 8];
                var fromIndex = 0;
                foreach (var range in ranges)
                {
                    uint msw, lsw;

                    // Start time
                    Ntp.ToTimestamp(range.StartTime, out msw, out lsw);
                    ByteBufferHelpers.SetUInt32(Data, fromIndex, msw);
                    fromIndex += 4;
                    ByteBufferHelpers.SetUInt32(Data, fromIndex, lsw);
                    fromIndex += 4;

                    // End time
                    Ntp.ToTimestamp(range.EndTime, out msw, out lsw);
                    ByteBufferHelpers.SetUInt32(Data, fromIndex, msw);
                    fromIndex += 4;
                    ByteBufferHelpers.SetUInt32(Data, fromIndex, lsw);
                    fromIndex += 4;
                }
            }
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="RtcpUnitPlaybackUnavailableMessage"/> class.
        /// </summary>
        /// <param name="app">Application Defined Message</param>
        public RtcpUnitPlaybackUnavailableMessage(ApplicationDefined app)
        {
            if (string.Compare(app.Name, 0, RtcpApplicationDefined.Name, 0, 4) != 0)
            {
                throw new ArgumentException("Invalid ApplicationDefined name");
            }

            if (app.SubType != (byte)RtcpApplicationDefined.SubType.UnitPlaybackUnavailable)
            {
                throw new ArgumentException("Invalid ApplicationDefined subtype");
            }

            this.Name = app.Name;
            this.SubType = app.SubType;
            this.SSRC = app.SSRC;
            this.UnavailableRanges = new List<DateTimeRange>();

            if (app.Data != null)
            {
                var fromIndex = 0;
                var count = app.Data.Length / 2 / 8;

                for (var i = 0; i < count; ++i)
                {
                    var range = new DateTimeRange();

                    uint msw, lsw;
                    DateTime dt;

                    msw = ByteBufferHelpers.GetUInt32(app.Data, fromIndex);
                    fromIndex += 4;
                    lsw = ByteBufferHelpers.GetUInt32(app.Data, fromIndex);
                    fromIndex += 4;
                    Ntp.ToDateTime(msw, lsw, out dt);
                    range.StartTime = dt;

                    msw = ByteBufferHelpers.GetUInt32(app.Data, fromIndex);
                    fromIndex += 4;
                    lsw = ByteBufferHelpers.GetUInt32(app.Data, fromIndex);
                    fromIndex += 4;
                    Ntp.ToDateTime(msw, lsw, out dt);
                    range.EndTime = dt;

                    this.UnavailableRanges.Add(range);
                }
            }
        }
    }
}
