/*
 * Holds the performance counters for RTSP DESCRIBE, GET_PARAMETER, SETUP and ANNOUNCE requests and
 * for the global request totals. Open starts a background task that first makes sure the counter
 * category exists and then opens either the media router set or the smaller redirector set. Close
 * disposes the counters and sets them to null. A generation number shared under one lock lets a
 * background open that finishes after a later Close or Open drop its work. Each property can be
 * null before an open completes, after Close, or when the chosen set does not include it.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Performance;
using Lantedor.Threading.Tasks;
using Lantedor.Sentinel.Common.Config.Define;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Lantedor.StreamManagement
{
	public class RtspPerformanceCounters
	{
		/// <summary>
		/// Provider has no case in Open, so opening with it opens no counters.
		/// </summary>
		public enum Type
		{
			MediaRouter,
			Redirector,
			Provider
		}

		public NumberOfPerformanceCounter DescribeRequestCount
		{ get; set; }

		public NumberOfPerformanceCounter DescribeRequestErrorCount
		{ get; set; }

		public NumberOfPerformanceCounter AnnounceRequestCount
		{ get; set; }

		public NumberOfPerformanceCounter AnnounceRequestErrorCount
		{ get; set; }

		public AverageTimer32PerformanceCounter AnnounceRequestElapsedTime
		{ get; set; }

		public AverageTimer32PerformanceCounter DescribeRequestElapsedTime
		{ get; set; }

		public NumberOfPerformanceCounter GetParameterRequestErrorCount
		{ get; set; }

		public NumberOfPerformanceCounter GetParameterRequestCount
		{ get; set; }

		public AverageTimer32PerformanceCounter GetParameterRequestElapsedTime
		{ get; set; }

		public NumberOfPerformanceCounter SetupRequestCount
		{ get; set; }

		public NumberOfPerformanceCounter SetupRequestErrorCount
		{ get; set; }

		public AverageTimer32PerformanceCounter SetupRequestElapsedTime
		{ get; set; }

		public RateOfCountsPerSecondPerformanceCounter AnnounceRequestRate
		{ get; set; }

		public RateOfCountsPerSecondPerformanceCounter DescribeRequestRate
		{ get; set; }

		public RateOfCountsPerSecondPerformanceCounter SetupRequestRate
		{ get; set; }

		public RateOfCountsPerSecondPerformanceCounter GetParameterRequestRate
		{ get; set; }

		public RateOfCountsPerSecondPerformanceCounter GlobalRequestRate
		{ get; set; }

		public RateOfCountsPerSecondPerformanceCounter GlobalRefusedRequestRate
		{ get; set; }

		public NumberOfPerformanceCounter GlobalRequestCount
		{ get; set; }

		public NumberOfPerformanceCounter GlobalRefusedRequestCount
		{ get; set; }

		/// <summary>
		/// Guards m_generation and every counter assignment made by Close and by the background
		/// open.
		/// </summary>
		private readonly object m_lock = new object();
		/// <summary>
		/// Raised by each Open and each Close. A background open assigns counters only if the
		/// number is still the one it captured. For example, Open captures 1, Close raises it to 2,
		/// and the task finds 1 != 2 and skips.
		/// </summary>
		private int m_generation;

		public void Close()
		{
			lock (m_lock)
			{
			// Raising the generation first cancels any open still pending in the background.
			m_generation++;
			// Exceptions are swallowed. If one Dispose throws, the properties after it in this
			// sequence keep their values.
			try
			{
				DescribeRequestCount?.Dispose(); DescribeRequestCount = null;
				DescribeRequestErrorCount?.Dispose(); DescribeRequestErrorCount = null;
				DescribeRequestElapsedTime?.Dispose(); DescribeRequestElapsedTime = null;
				GetParameterRequestErrorCount?.Dispose(); GetParameterRequestErrorCount = null;
				GetParameterRequestCount?.Dispose(); GetParameterRequestCount = null;
				GetParameterRequestElapsedTime?.Dispose(); GetParameterRequestElapsedTime = null;
				SetupRequestCount?.Dispose(); SetupRequestCount = null;
				SetupRequestErrorCount?.Dispose(); SetupRequestErrorCount = null;
				SetupRequestElapsedTime?.Dispose(); SetupRequestElapsedTime = null;
				AnnounceRequestElapsedTime?.Dispose(); AnnounceRequestElapsedTime = null;
				AnnounceRequestCount?.Dispose(); AnnounceRequestCount = null;
				AnnounceRequestErrorCount?.Dispose(); AnnounceRequestErrorCount = null;
				AnnounceRequestRate?.Dispose(); AnnounceRequestRate = null;
				DescribeRequestRate?.Dispose(); DescribeRequestRate = null;
				SetupRequestRate?.Dispose(); SetupRequestRate = null;
				GetParameterRequestRate?.Dispose(); GetParameterRequestRate = null;
				GlobalRequestRate?.Dispose(); GlobalRequestRate = null;
				GlobalRequestCount?.Dispose(); GlobalRequestCount = null;
				GlobalRefusedRequestRate?.Dispose(); GlobalRefusedRequestRate = null;
				GlobalRefusedRequestCount?.Dispose(); GlobalRefusedRequestCount = null;
			}
			catch (Exception)
			{
			}
			}
		}

		public void Open(Type type)
		{
			try
			{
				int generation;
				lock (m_lock)
				{
					// The generation is captured under the lock so it can be compared with later
					// Close or Open calls.
					generation = ++m_generation;
				}
				// Open returns before the counters exist. Callers must allow for null properties
				// until the task completes.
				TaskEx.FireAndForget(Task.Run(() =>
				{
					switch (type)
					{
						case Type.MediaRouter:
							// Category creation runs outside the lock, so Close is not blocked
							// while it runs. Only the final assignment holds the lock.
							CreatePerformanceCountersForMediaRouter();
							lock (m_lock)
							{
								if (generation == m_generation)
									OpenMediaRouterCounters();
							}
							break;

						case Type.Redirector:
							CreatePerformanceCountersForRedirectors();
							lock (m_lock)
							{
								if (generation == m_generation)
									OpenRedirectorCounters();
							}
							break;
					}
				}));
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Failures are swallowed so that opening the counters is still attempted.
		/// </summary>
		private static void CreatePerformanceCountersForMediaRouter()
		{
			try
			{
				PerformanceCounters.RecreateCounterIfNeeded(typeof(PerformanceCounters.MediaRouter));
			}
			catch (Exception)
			{
			}
		}

		private static void CreatePerformanceCountersForRedirectors()
		{
			try
			{
				PerformanceCounters.RecreateCounterIfNeeded(typeof(PerformanceCounters.Redirectors));
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Assigns all twenty counter properties from the media router definitions.
		/// </summary>
		private void OpenMediaRouterCounters()
		{
			DescribeRequestCount = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.DescribeRequests.Open<NumberOfPerformanceCounter>();
			DescribeRequestErrorCount = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.DescribeRequestErrors.Open<NumberOfPerformanceCounter>();
			DescribeRequestElapsedTime = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.AverageDescribeTime.Open<AverageTimer32PerformanceCounter>();
			DescribeRequestRate = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.DescribeRequestRate.Open<RateOfCountsPerSecondPerformanceCounter>();

			GetParameterRequestCount = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.GetParameterRequests.Open<NumberOfPerformanceCounter>();
			GetParameterRequestErrorCount = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.GetParameterRequestErrors.Open<NumberOfPerformanceCounter>();
			GetParameterRequestElapsedTime = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.AverageGetParameterTime.Open<AverageTimer32PerformanceCounter>();
			GetParameterRequestRate = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.GetParameterRequestRate.Open<RateOfCountsPerSecondPerformanceCounter>();

			SetupRequestCount = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.SetupRequests.Open<NumberOfPerformanceCounter>();
			SetupRequestErrorCount = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.SetupRequestErrors.Open<NumberOfPerformanceCounter>();
			SetupRequestElapsedTime = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.AverageSetupTime.Open<AverageTimer32PerformanceCounter>();
			SetupRequestRate = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.SetupRequestRate.Open<RateOfCountsPerSecondPerformanceCounter>();

			AnnounceRequestCount = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.AnnounceRequests.Open<NumberOfPerformanceCounter>();
			AnnounceRequestErrorCount = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.AnnounceRequestErrors.Open<NumberOfPerformanceCounter>();
			AnnounceRequestElapsedTime = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.AverageAnnounceTime.Open<AverageTimer32PerformanceCounter>();
			AnnounceRequestRate = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.AnnounceRequestRate.Open<RateOfCountsPerSecondPerformanceCounter>();

			GlobalRequestRate = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.GlobalRequestRate.Open<RateOfCountsPerSecondPerformanceCounter>();
			GlobalRefusedRequestRate = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.GlobalRefusedRequestRate.Open<RateOfCountsPerSecondPerformanceCounter>();
			GlobalRequestCount = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.GlobalRequestCount.Open<NumberOfPerformanceCounter>();
			GlobalRefusedRequestCount = Sentinel.Common.Config.Define.PerformanceCounters.MediaRouter.GlobalRefusedRequestCount.Open<NumberOfPerformanceCounter>();
		}

		/// <summary>
		/// Assigns only four properties. The other sixteen keep whatever values they already had.
		/// </summary>
		private void OpenRedirectorCounters()
		{
			DescribeRequestCount = Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.DescribeRequests.Open<NumberOfPerformanceCounter>();
			DescribeRequestElapsedTime = Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.AverageDescribeTime.Open<AverageTimer32PerformanceCounter>();

			SetupRequestCount = Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.SetupRequests.Open<NumberOfPerformanceCounter>();
			SetupRequestElapsedTime = Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.AverageSetupTime.Open<AverageTimer32PerformanceCounter>();
		}
	}
}
