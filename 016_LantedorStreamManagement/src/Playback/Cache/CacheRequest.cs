using System;
using Lantedor.Diagnostics.Logging;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// The requests made to the cache
    /// </summary>
    public class CacheRequest : ICacheRequest
    {
        /// <summary>
        /// Stores the Time of requested position.
        /// </summary>
        private DateTime m_time;
        /// <summary>
        /// Stores the Time used in the cache to make the request
        /// </summary>
        private DateTime m_partialRequestTime;
        /// <summary>
        /// Contains the needed <see cref="IDateTimeRange"/>
        /// </summary>
        private IDateTimeRange m_rangeOfInterest;
        /// <summary>
        /// Gets and sets the requested postion of the player
        /// </summary>
        public DateTime Time
        {
            get { return m_time; }
            set
            {
                m_time = value;
                PartialRequestTime = value;
            }
        }
        /// <summary>
        /// Gets and sets the timespan in the request.
        /// This will be used by the cache to calculate the boundaries only and won't be used to loading the sequences.
        /// </summary>
        public TimeSpan TimeSpan { get; set; }
        /// <summary>
        /// Gets and sets the new partial request time.
        /// When we set the property we also make sure that the range contain the time.
        /// The <see cref="m_partialRequestTime"/> is different than the <see cref="m_time"/> because
        /// we do partial cache requests for performances we need to keep track of the original requested time by the player.
        /// </summary>
        public DateTime PartialRequestTime
        {
            get { return m_partialRequestTime; }
            set
            {
                m_partialRequestTime = value;
                if (value > DateTime.MinValue)
                {
                    if (!new DateTimeRange((RangeOfInterest.StartTime.AddMinutes(10)), (RangeOfInterest.EndTime.AddMinutes(-10))).ContainsTime(value))
                    {
                        TimeSpan timeAfter = TimeSpan.FromMilliseconds(RangeOfInterest.SpanBetweenBoundaries.TotalMilliseconds / 2);
                        RangeOfInterest = new DateTimeRange((value - timeAfter), (value + timeAfter));
                    }
                }
            }
        }
        /// <summary>
        /// Gets the first request status
        /// </summary>
        public bool IsFirstRequest { get; }
        /// <summary>
        /// Gets and sets the needed date time range sequences
        /// </summary>
        public IDateTimeRange RangeOfInterest
        {
            get { return m_rangeOfInterest; }
            private set
            {
                DateTime utcNow = DateTimeHelper.Truncate(DateTime.UtcNow, DateTimeHelper.TruncateTo.Millisecond);
                m_rangeOfInterest = value.EndTime >= utcNow ? new DateTimeRange(value.StartTime, utcNow) : value;
            }
        }
        /// <summary>
        /// Used to indicate if the cahce state need to cache the next sequences 
        /// or the sequences before the <see cref="Time"/>
        /// </summary>
        public bool IsForward { get; }
        /// <summary>
        /// How long since the creation of this request?
        /// </summary>
        public TimeSpan ElapsedTimeSinceStart => DateTimeHelper.Truncate(DateTime.UtcNow, DateTimeHelper.TruncateTo.Millisecond) - m_startTime;
        /// <summary>
        /// The Start Time of this cache request
        /// </summary>
        private readonly DateTime m_startTime;
        /// <summary>
        /// Gets the cancel token
        /// </summary>
        public CancellationToken CancelToken { get; }
        /// <summary>
        /// Provides status update about this cache request
        /// </summary>
        public CacheRequestStatus RequestStatus { get; set; }
        /// <summary>
        /// Creates a new instance of <see cref="CacheRequest"/>
        /// </summary>
        /// <param name="time">Time of requested position</param>
        /// <param name="rangeOfInterest">The range of interest.</param>
        /// <param name="isForward">
        /// Indicate if we want to cache forward (<c>True</c>) or we want 
        /// to cache backward (<c>False</c>)
        /// </param>
        /// <param name="isFirstRequest">Returns if this is the first request from the playback or not</param>
        /// <param name="token">Can be used to cancel this request</param>
        public CacheRequest(DateTime time, IDateTimeRange rangeOfInterest, bool isForward, bool isFirstRequest = false, CancellationToken token = default(CancellationToken))
        {
            IsFirstRequest = isFirstRequest;
            IsForward = isForward;
            var now = DateTimeHelper.Truncate(DateTime.UtcNow, DateTimeHelper.TruncateTo.Millisecond);
            m_rangeOfInterest = new DateTimeRange(rangeOfInterest.StartTime, rangeOfInterest.EndTime > now ? now : rangeOfInterest.EndTime);
            Time = time;
            CancelToken = token;
            m_startTime = now;
        }

        /// <summary>
        /// Returns a value indicating if the specified objects are equal
        /// </summary>
        /// <param name="obj">The object to compare with the current</param>
        /// <returns><c>True</c> when <paramref name="obj"/> is equals to this instance; otherwise <c>False</c>.</returns>
        public override bool Equals(object obj)
        {
            var cr = obj as CacheRequest;

            return cr != null && cr.Time == Time && cr.IsForward == IsForward && Equals(cr.RangeOfInterest, RangeOfInterest);
        }

        /// <summary>
        /// Returns the hash code of the current object.
        /// </summary>
        /// <returns>A hash code for the current object.</returns>
        public override int GetHashCode()
        {
            var hash = Time.GetHashCode();
            hash += (hash * 59) ^ IsForward.GetHashCode();
            hash += (hash * 59) ^ RangeOfInterest.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>The string representation of this object.</returns>
        public override string ToString()
        {
            return $"Cache request for {PartialRequestTime.ToLogTime()} (Original request: {Time.ToLogTime()}) in {RangeOfInterest.ToString(true)} {(IsForward ? "Forward" : "Backward")}";
        }

        /// <summary>
        /// Validate the time to make sure is not before the archive viewing limitation
        /// </summary>
        /// <param name="archiveViewingLimitation">
        /// The archive viewing limitation that specify from when we can view archives.
        /// </param>
        /// <returns>true if a value has been changed; otherwise, false.</returns>
        public bool ApplyArchiveViewingLimitation(TimeSpan archiveViewingLimitation)
        {
            bool hasChanged = false;
            DateTime limitation = DateTimeHelper.Truncate(DateTime.UtcNow, DateTimeHelper.TruncateTo.Millisecond) - archiveViewingLimitation;
            var sb = new StringBuilder();
            if (Time < limitation)
            {
                sb.AppendLine("Changing CacheRequest.Time from {0} to {1}.\r\nChanging Cache.PartialRequestTime from {2} to {3}.",
                              Time.ToLogTime(),
                              limitation.ToLogTime(),
                              PartialRequestTime.ToLogTime(),
                              limitation.ToLogTime());
                Time = limitation;
                hasChanged = true;
            }
            if (m_rangeOfInterest.StartTime < limitation)
            {
                sb.AppendLine("Changing CacheRequest.m_rangeOfInterest.StartTime from {0} to {1}.",
                              m_rangeOfInterest.StartTime,
                              limitation.ToLogTime());
                m_rangeOfInterest.StartTime = limitation;
                hasChanged = true;
            }
            if (m_rangeOfInterest.EndTime < limitation)
            {
                sb.AppendLine("Changing CacheRequest.m_rangeOfInterest.EndTime from {0} to {1}.",
                              m_rangeOfInterest.EndTime,
                              limitation.ToLogTime());
                m_rangeOfInterest.EndTime = limitation;
                hasChanged = true;
            }
            if (hasChanged)
            {
                FeatureLog.ArchiveViewingLimitation.TraceDebug(new TraceEntry("Applying ArchiveViewingLimitation to CacheRequest...").SetDetailedMessage(sb.ToString()));
            }

            return hasChanged;
        }
    }

    /// <summary>
    /// Holds status information of a cache request operattion.
    /// </summary>
    public class CacheRequestStatus
    {
        internal class OperationTimer
        {
            private readonly Stopwatch m_watch;
            public string Operation { get; }
            public TimeSpan Elapsed => m_watch.Elapsed;

            public OperationTimer(string op)
            {
                Operation = op;
                m_watch = new Stopwatch();
            }

            public IDisposable Do()
            {
                m_watch.Start();
                return new Doer(OnComplete);
            }

            private void OnComplete()
            {
                m_watch.Stop();
            }

            public override string ToString()
            {
                return $"{Operation} => {Elapsed}{(m_watch.IsRunning ? " (Running)" : "")}";
            }
        }

        private enum Status
        {
            Running,
            Completed,
            Cancelled
        }

        private struct Doer : IDisposable
        {
            private readonly Action m_onDispose;
            public Doer(Action ondispose)
            {
                m_onDispose = ondispose;
            }

            public void Dispose()
            {
                m_onDispose?.Invoke();
            }
        }

        private readonly System.Collections.Generic.List<OperationTimer> m_operations = new System.Collections.Generic.List<OperationTimer>();
        private Status m_currentStatus;

        public string Context { get; }
        public DateTime Time { get; }

        public CacheRequestStatus(string context, DateTime time)
        {
            m_currentStatus = Status.Running;
            Time = time;
            Context = context;
        }

        public IDisposable DoOperation(string operation)
        {
            var o = new OperationTimer(operation);
            lock (m_operations)
            {
                if (m_operations.Count > 64)
                {
                    if (m_operations.Last().Operation != "Infinite Loop Detected")
                    {
                        m_operations.Add(new OperationTimer("Infinite Loop Detected"));
                    }
                    return new Doer(null);
                }
                m_operations.Add(o);
            }
            return o.Do();
        }

        public void SetComplete()
        {
            if (m_currentStatus == Status.Running)
            {
                m_currentStatus = Status.Completed;
            }
        }

        public void SetCancelled()
        {
            if (m_currentStatus == Status.Running)
            {
                m_currentStatus = Status.Cancelled;
            }
        }

        public override string ToString()
        {
            var str = new StringBuilder();
            str.AppendLine($"*** {Context} at {Time.ToLogTime(true)} is {m_currentStatus} ***");
            lock (m_operations)
            {
                foreach (var op in m_operations)
                {
                    str.AppendLine(op.ToString());
                }
            }
            if (m_currentStatus != Status.Running)
            {
                str.AppendLine(m_currentStatus.ToString());
            }
            return str.ToString();
        }
    }
}
