// Stand-in for the framework's time range (the framework assembly is not here): two instants, set as given (an inverted
// range stays inverted); a new range without boundaries starts and ends at DateTime.MinValue.
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Lantedor
{
    [Serializable]
    [DataContract]
    public class DateTimeRange : IDateTimeRange
    {
        [DataMember]
        protected DateTime m_startTime;

        [DataMember]
        protected DateTime m_endTime;

        /// <summary>
        /// Orders ranges by start time, then by end time.
        /// </summary>
        public static readonly Comparison<IDateTimeRange> DateTimeRangeComparison = Compare;

        public DateTimeRange()
        {
            m_startTime = DateTime.MinValue;
            m_endTime = DateTime.MinValue;
        }

        public DateTimeRange(DateTime startTime, DateTime endTime)
        {
            m_startTime = startTime;
            m_endTime = endTime;
        }

        public DateTimeRange(IDateTimeRange range)
            : this(range.StartTime, range.EndTime)
        {
        }

        public DateTime StartTime
        {
            get { return m_startTime; }
            set { m_startTime = value; }
        }

        public DateTime EndTime
        {
            get { return m_endTime; }
            set { m_endTime = value; }
        }

        public TimeSpan SpanBetweenBoundaries => m_endTime - m_startTime;

        public bool ContainsTime(DateTime dateTime)
        {
            return dateTime >= m_startTime && dateTime <= m_endTime;
        }

        public bool ContainsRange(IDateTimeRange range)
        {
            return range != null && range.StartTime >= m_startTime && range.EndTime <= m_endTime;
        }

        public int CompareTo(IDateTimeRange other)
        {
            return Compare(this, other);
        }

        public override bool Equals(object obj)
        {
            var other = obj as IDateTimeRange;
            return other != null && other.StartTime == m_startTime && other.EndTime == m_endTime;
        }

        public override int GetHashCode()
        {
            return m_startTime.GetHashCode() ^ (m_endTime.GetHashCode() * 397);
        }

        public override string ToString()
        {
            return ToString(false);
        }

        public string ToString(bool detailed)
        {
            return Format(this, detailed);
        }

        internal static string Format(IDateTimeRange range, bool detailed)
        {
            string text = Utilities.ToLogTime(range.StartTime, detailed) + " -> " + Utilities.ToLogTime(range.EndTime, detailed);
            return detailed ? text + string.Format(CultureInfo.InvariantCulture, " ({0})", range.SpanBetweenBoundaries) : text;
        }

        static int Compare(IDateTimeRange x, IDateTimeRange y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            int result = x.StartTime.CompareTo(y.StartTime);
            return result != 0 ? result : x.EndTime.CompareTo(y.EndTime);
        }
    }
}
