/*
 * Describes a time range whose start and end can each carry an optional RTP timestamp, plus a
 * read-only wrapper around such a range. PrecisionDateTimeRange builds on DateTimeRange. Its main
 * constructor puts inverted bounds in order, swapping each timestamp along with its time. It
 * clears a timestamp on any bound left at DateTime.MinValue or DateTime.MaxValue.
 * ImmutablePrecisionDateTimeRange forwards every read to an inner IPrecisionDateTimeRange and
 * rejects every public setter. Data-contract serialization still fills the wrapper through private
 * members that write to the inner range.
 */
using System;
using System.Runtime.Serialization;
using Lantedor.Utils;
using static Lantedor.Diagnostics.Logging.GlobalLogManager;

namespace Lantedor.StreamManagement
{
	[DataContract]
	public class PrecisionDateTimeRange : DateTimeRange, IEquatable<IPrecisionDateTimeRange>, IPrecisionDateTimeRange
	{
		[DataMember]
		public uint? StartRtpTimestamp { get; set; }

		[DataMember]
		public uint? StopRtpTimestamp { get; set; }

		/// <summary>
		/// Swaps inverted bounds instead of throwing.
		/// </summary>
		public PrecisionDateTimeRange(DateTime startTime, uint? rtpStart, DateTime stopTime, uint? rtpStop)
			: this(startTime, rtpStart, stopTime, rtpStop, true)
		{
		}

		public PrecisionDateTimeRange(DateTime startTime, uint? rtpStart, DateTime stopTime, uint? rtpStop, bool swapIfInversed)
		{
			// A stop of DateTime.MinValue is never treated as inverted. For example, start 10:00
			// with stop MinValue is kept as given.
			if (startTime > stopTime && stopTime != DateTime.MinValue)
			{
				if (!swapIfInversed)
					throw new ArgumentException($"Start time ({startTime}) is higher than stop time ({stopTime})", nameof(startTime));

				// The RTP stamps are swapped with their times. For example, (10:00, rtp 500) ->
				// (09:00, rtp 100) becomes (09:00, rtp 100) -> (10:00, rtp 500).
				var swap = stopTime;
				stopTime = startTime;
				startTime = swap;
				var swapRtp = rtpStop;
				rtpStop = rtpStart;
				rtpStart = swapRtp;
			}

			// A bound at MinValue or MaxValue never keeps an RTP stamp, so two such ranges compare
			// equal whatever stamps were passed in.
			if (startTime == DateTime.MinValue)
				rtpStart = null;

			if (stopTime == DateTime.MaxValue)
				rtpStop = null;

			// Writes the backing fields directly, so the base property setters do not run here.
			m_startTime = startTime;
			m_endTime = stopTime;

			StartRtpTimestamp = rtpStart;
			StopRtpTimestamp = rtpStop;
		}

		public PrecisionDateTimeRange(DateTime startTime, DateTime stopTime)
			: this(startTime, null, stopTime, null)
		{
		}

		public PrecisionDateTimeRange()
		{
			StartRtpTimestamp = null;
			StopRtpTimestamp = null;
		}

		/// <summary>
		/// Copies a range, sending the times through the StartTime and EndTime setters.
		/// </summary>
		public PrecisionDateTimeRange(PrecisionDateTimeRange precisionDateTimeRange)
			: this(precisionDateTimeRange, true)
		{
		}

		public PrecisionDateTimeRange(PrecisionDateTimeRange precisionDateTimeRange, bool swapIfInversed)
		{
			StartRtpTimestamp = precisionDateTimeRange.StartRtpTimestamp;
			StopRtpTimestamp = precisionDateTimeRange.StopRtpTimestamp;

			// When swapIfInversed is false, the times are written to the fields directly,
			// bypassing the setters. The RTP stamps are copied as they are in both cases.
			if (swapIfInversed)
			{
				StartTime = precisionDateTimeRange.StartTime;
				EndTime = precisionDateTimeRange.EndTime;
			}
			else
			{
				m_startTime = precisionDateTimeRange.StartTime;
				m_endTime = precisionDateTimeRange.EndTime;
			}
		}

		/// <summary>
		/// Orders by start time only. Two ranges with the same start compare as 0 even when Equals
		/// returns false.
		/// </summary>
		public int CompareTo(IPrecisionDateTimeRange other)
		{
			return StartTime.CompareTo(other.StartTime);
		}

		public bool Equals(IPrecisionDateTimeRange other)
		{
			if (ReferenceEquals(other, null))
				return false;

			// The base class decides first; the RTP stamps are then compared with lifted uint?
			// operators, so null matches only null.
			if (!base.Equals(other))
				return false;

			if (StartRtpTimestamp != other.StartRtpTimestamp)
				return false;

			if (StopRtpTimestamp != other.StopRtpTimestamp)
				return false;

			return true;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as IPrecisionDateTimeRange);
		}

		public override int GetHashCode()
		{
			// A null stamp hashes to 0.
			return StartTime.GetHashCode()
				^ EndTime.GetHashCode()
				^ StartRtpTimestamp.GetHashCode()
				^ StopRtpTimestamp.GetHashCode();
		}

		public override string ToString()
		{
			return StartTime.ToLogTime() + (StartRtpTimestamp.HasValue ? (" (RTP: " + StartRtpTimestamp.Value + ")") : "")
				+ " -> " + EndTime.ToLogTime() + (StopRtpTimestamp.HasValue ? (" (RTP: " + StopRtpTimestamp.Value + ")") : "");
		}
	}

	[DataContract]
	public class ImmutablePrecisionDateTimeRange : IPrecisionDateTimeRange
	{
		/// <summary>
		/// Holds the reference passed in, not a copy, so later changes made through the original
		/// object show through this wrapper.
		/// </summary>
		private IPrecisionDateTimeRange m_precisionDateTimeRange;

		/// <summary>
		/// DataContractSerializer does not run constructors, so the inner range must exist before
		/// the private Serialized* setters below write into it.
		/// </summary>
		[OnDeserializing]
		private void OnDeserializing(StreamingContext context)
		{
			m_precisionDateTimeRange = new PrecisionDateTimeRange();
		}

		[DataMember]
		private uint? SerializedStartRtpTimestamp
		{
			get => m_precisionDateTimeRange.StartRtpTimestamp;
			set => m_precisionDateTimeRange.StartRtpTimestamp = value;
		}

		[DataMember]
		private uint? SerializedStopRtpTimestamp
		{
			get => m_precisionDateTimeRange.StopRtpTimestamp;
			set => m_precisionDateTimeRange.StopRtpTimestamp = value;
		}

		[DataMember]
		private DateTime SerializedStartTime
		{
			get => m_precisionDateTimeRange.StartTime;
			set => m_precisionDateTimeRange.StartTime = value;
		}

		[DataMember]
		private DateTime SerializedEndTime
		{
			get => m_precisionDateTimeRange.EndTime;
			set => m_precisionDateTimeRange.EndTime = value;
		}

		public uint? StartRtpTimestamp
		{
			get => m_precisionDateTimeRange.StartRtpTimestamp;
			set
			{
				// Logs the caller's stack trace as a warning before refusing the change.
				GetClassLogger(typeof(ImmutablePrecisionDateTimeRange)).TraceWarning(new Diagnostics.Logging.TraceEntry("Attempt to mutate...").SetDetailedMessage(Environment.StackTrace));
				throw new InvalidOperationException();
			}
		}

		public uint? StopRtpTimestamp
		{
			get => m_precisionDateTimeRange.StopRtpTimestamp;
			set
			{
				GetClassLogger(typeof(ImmutablePrecisionDateTimeRange)).TraceWarning(new Diagnostics.Logging.TraceEntry("Attempt to mutate...").SetDetailedMessage(Environment.StackTrace));
				throw new InvalidOperationException();
			}
		}

		#region Base Interface

		public bool ContainsTime(DateTime dateTime)
		{
			return m_precisionDateTimeRange.ContainsTime(dateTime);
		}

		public bool ContainsRange(IDateTimeRange range)
		{
			return m_precisionDateTimeRange.ContainsRange(range);
		}

		public string ToString(bool detailed)
		{
			// The cast reaches the IDateTimeRange overload of ToString on the inner range.
			return ((IDateTimeRange)m_precisionDateTimeRange).ToString(detailed);
		}

		public DateTime StartTime
		{
			get => m_precisionDateTimeRange.StartTime;
			set
			{
				GetClassLogger(typeof(ImmutablePrecisionDateTimeRange)).TraceWarning(new Diagnostics.Logging.TraceEntry("Attempt to mutate...").SetDetailedMessage(Environment.StackTrace));
				throw new InvalidOperationException();
			}
		}

		public DateTime EndTime
		{
			get => m_precisionDateTimeRange.EndTime;
			set
			{
				GetClassLogger(typeof(ImmutablePrecisionDateTimeRange)).TraceWarning(new Diagnostics.Logging.TraceEntry("Attempt to mutate...").SetDetailedMessage(Environment.StackTrace));
				throw new InvalidOperationException();
			}
		}

		public TimeSpan SpanBetweenBoundaries => m_precisionDateTimeRange.SpanBetweenBoundaries;

		#endregion Base Interface

		public ImmutablePrecisionDateTimeRange()
		{
			m_precisionDateTimeRange = new PrecisionDateTimeRange();
		}

		/// <summary>
		/// A null input is stored as is; later members then fail when they dereference it.
		/// </summary>
		public ImmutablePrecisionDateTimeRange(IPrecisionDateTimeRange input)
		{
			m_precisionDateTimeRange = input;
		}

		#region EquityComparer

		public int CompareTo(IPrecisionDateTimeRange other)
		{
			return m_precisionDateTimeRange.CompareTo(other);
		}

		public bool Equals(IPrecisionDateTimeRange other)
		{
			return m_precisionDateTimeRange.Equals(other);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as IPrecisionDateTimeRange);
		}

		public override int GetHashCode()
		{
			return m_precisionDateTimeRange.GetHashCode();
		}

		#endregion EquityComparer
		#region IComparable

		/// <summary>
		/// Delegates to the inner range's comparison against a plain IDateTimeRange.
		/// </summary>
		public int CompareTo(IDateTimeRange other)
		{
			return m_precisionDateTimeRange.CompareTo(other);
		}
		#endregion IComparable

		public override string ToString()
		{
			return m_precisionDateTimeRange.ToString();
		}
	}

}
