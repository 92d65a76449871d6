using System;
using System.Collections.Concurrent;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Performance;
using Lantedor.Network;
using Lantedor.Sentinel.Common.Config.Define;

namespace Lantedor.StreamManagement
{
    /// <summary>
    /// Sentinel streaming performance counters
    /// </summary>
    public sealed class StreamingPerformanceCounter : IDisposable
    {
        #region Variables

        /// <summary>
        /// Performance counter for the incomming bit rate 
        /// </summary>
        private readonly NumberOfPerformanceCounter m_bitRateReceived;

        /// <summary>
        /// Performance counter for the outgoing bit rate 
        /// </summary>
        private readonly NumberOfPerformanceCounter m_bitRateSent;

        /// <summary>
        /// Performance counter for the outgoing live bit rate 
        /// </summary>
        private readonly NumberOfPerformanceCounter m_bitRateSentLive;

        /// <summary>
        /// Performance counter for the outgoing playback bit rate 
        /// </summary>
        private readonly NumberOfPerformanceCounter m_bitRateSentPlayback;

        /// <summary>
        /// True if object is disposed; Otherwise, false.
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        ///  Logger instance
        /// </summary>
        private readonly ILogger m_logger;

        /// <summary>
        /// List of active rtp redirectors
        /// </summary>
        private readonly ConcurrentDictionary<object, RedirectorStatistics> m_redirectorStatistics;

        /// <summary>
        /// Performance counter for the rtp packet lost counter 
        /// </summary>
        private readonly NumberOfPerformanceCounter m_rtpPacketLost;

        /// <summary>
        /// Performance counter for the rtp received packet counter 
        /// </summary>
        private readonly NumberOfPerformanceCounter m_rtpPacketReceived;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the incomming bit rate
        /// </summary>
        public long IncommingBitRate
        {
            get { return m_bitRateReceived.RawValue; }
        }

        /// <summary>
        /// Gets the outgoing bit rate
        /// </summary>
        public long OutgoingBitRate
        {
            get { return m_bitRateSent.RawValue; }
        }

        #endregion

        #region Constructors & destructor

        /// <summary>
        /// Constructor for sentinel streaming performance counter
        /// </summary>
        public StreamingPerformanceCounter()
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            m_rtpPacketLost = Lantedor.Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.RtpPacketLost.Open<NumberOfPerformanceCounter>();
            m_rtpPacketReceived = Lantedor.Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.RtpPacketreceived.Open<NumberOfPerformanceCounter>();
            m_bitRateSent = Lantedor.Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.BitRateSent.Open<NumberOfPerformanceCounter>();
            m_bitRateReceived = Lantedor.Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.BitRateReceived.Open<NumberOfPerformanceCounter>();
            m_bitRateSentLive = Lantedor.Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.BitRateSentLive.Open<NumberOfPerformanceCounter>();
            m_bitRateSentPlayback = Lantedor.Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.BitRateSentPlayback.Open<NumberOfPerformanceCounter>();

            if (!m_rtpPacketLost.IsOpened
                || !m_rtpPacketReceived.IsOpened
                || !m_bitRateSent.IsOpened
                || !m_bitRateReceived.IsOpened
                || !m_bitRateSentLive.IsOpened
                || !m_bitRateSentPlayback.IsOpened)
            {
                DisposeCounters();
                CreatePerformanceCounters();
                m_rtpPacketLost = Lantedor.Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.RtpPacketLost.Open<NumberOfPerformanceCounter>();
                m_rtpPacketReceived = Lantedor.Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.RtpPacketreceived.Open<NumberOfPerformanceCounter>();
                m_bitRateSent = Lantedor.Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.BitRateSent.Open<NumberOfPerformanceCounter>();
                m_bitRateReceived = Lantedor.Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.BitRateReceived.Open<NumberOfPerformanceCounter>();
                m_bitRateSentLive = Lantedor.Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.BitRateSentLive.Open<NumberOfPerformanceCounter>();
                m_bitRateSentPlayback = Lantedor.Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.BitRateSentPlayback.Open<NumberOfPerformanceCounter>();
            }

            m_redirectorStatistics = new ConcurrentDictionary<object, RedirectorStatistics>();
            Initialize();
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            m_isDisposed = true;
            DisposeCounters();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initialize streaming performance counter
        /// </summary>
        public void Initialize()
        {
            // bit rate counter
            m_bitRateSent.RawValue = 0L;
            m_bitRateSentLive.RawValue = 0L;
            m_bitRateSentPlayback.RawValue = 0L;

            // rtp packet counter
            m_rtpPacketLost.RawValue = 0L;
            m_bitRateReceived.RawValue = 0L;
            m_rtpPacketReceived.RawValue = 0L;
        }

        /// <summary>
        /// Removes the stream metric object associated with the removed UID
        /// </summary>
        /// <param name="key">The client id to remove</param>
        public void Remove(object key)
        {
            if (m_redirectorStatistics.TryRemove(key, out RedirectorStatistics removed))
            {
                SetReceptionBitRate(m_redirectorStatistics.GetReceptionBitRateSum());
                SetPacketLost(m_redirectorStatistics.GetPacketLostSum());
                SetPacketReceived(m_redirectorStatistics.GetPacketReceivedSum());
            }
        }

        /// <summary>
        /// Sets the transmission bit rate
        /// </summary>
        /// <param name="transmissionBitrate">Bit rate transmission counter</param>
        public void SetTransmissionBitrate(BitRate transmissionBitrate)
        {
            if (m_isDisposed)
            {
                return;
            }

            try
            {
                m_bitRateSent.RawValue = (long)transmissionBitrate.BitsPerSecond;
            }
            catch (Exception ex)
            {
                m_logger.TraceError(ex, ex.Message);
            }
        }

        /// <summary>
        /// Sets the transmission live bit rate
        /// </summary>
        /// <param name="transmissionBitrate">Bit rate transmission counter</param>
        public void SetLiveTransmissionBitrate(BitRate transmissionBitrate)
        {
            if (m_isDisposed)
            {
                return;
            }

            try
            {
                m_bitRateSentLive.RawValue = (long)transmissionBitrate.BitsPerSecond;
            }
            catch (Exception ex)
            {
                m_logger.TraceError(ex, ex.Message);
            }
        }

        /// <summary>
        /// Sets the transmission playback bit rate
        /// </summary>
        /// <param name="transmissionBitrate">Bit rate transmission counter</param>
        public void SetPlaybackTransmissionBitrate(BitRate transmissionBitrate)
        {
            if (m_isDisposed)
            {
                return;
            }

            try
            {
                m_bitRateSentPlayback.RawValue = (long)transmissionBitrate.BitsPerSecond;
            }
            catch (Exception ex)
            {
                m_logger.TraceError(ex, ex.Message);
            }
        }

        /// <summary>
        /// Evaluate metrics from all active redirecors
        /// </summary>
        public void Update(object key, BitRate? receptionBitRate, long? totalPacketLost, long? totalPacketReceived)
        {
            if (m_isDisposed)
            {
                return;
            }

            if (!m_redirectorStatistics.TryGetValue(key, out RedirectorStatistics redirectorStatistics))
            {
                redirectorStatistics = new RedirectorStatistics();
                m_redirectorStatistics[key] = redirectorStatistics;
            }

            if (receptionBitRate != null)
            {
                redirectorStatistics.ReceptionBitRate = receptionBitRate.Value;
                SetReceptionBitRate(m_redirectorStatistics.GetReceptionBitRateSum());
            }

            if (totalPacketLost != null)
            {
                redirectorStatistics.TotalPacketLost = totalPacketLost.Value;
                SetPacketLost(m_redirectorStatistics.GetPacketLostSum());
            }

            if (totalPacketReceived != null)
            {
                redirectorStatistics.TotalPacketReceived = totalPacketReceived.Value;
                SetPacketReceived(m_redirectorStatistics.GetPacketReceivedSum());
            }
        }

        /// <summary>
        /// Helper method for the creation of Performance counter in the windows performance manager
        /// </summary>
        private static void CreatePerformanceCounters()
        {
            try
            {
                PerformanceCounters.CreateCounter(typeof(PerformanceCounters.Redirectors));
            }
            catch (Exception)
            {
                // Catch if the counters already exists
            }
        }

        /// <summary>
        /// Dispose counters
        /// </summary>
        private void DisposeCounters()
        {
            m_bitRateSent.Dispose();
            m_bitRateSentLive.Dispose();
            m_bitRateSentPlayback.Dispose();
            m_rtpPacketLost.Dispose();
            m_bitRateReceived.Dispose();
            m_rtpPacketReceived.Dispose();
        }

        /// <summary>
        /// Sets the incomming packet lost
        /// </summary>
        /// <param name="numberOfPacket">Incomming packet lost counter</param>
        private void SetPacketLost(long numberOfPacket)
        {
            if (m_isDisposed)
            {
                return;
            }

            try
            {
                m_rtpPacketLost.RawValue = numberOfPacket;
            }
            catch (Exception ex)
            {
                m_logger.TraceError(ex, ex.Message);
            }
        }

        /// <summary>
        /// Sets the incomming packet received
        /// </summary>
        /// <param name="numberOfPacket">Incomming packet received counter</param>
        private void SetPacketReceived(long numberOfPacket)
        {
            if (m_isDisposed)
            {
                return;
            }

            try
            {
                m_rtpPacketReceived.RawValue = numberOfPacket;
            }
            catch (Exception ex)
            {
                m_logger.TraceError(ex, ex.Message);
            }
        }

        /// <summary>
        /// Sets the incomming reception bit rate
        /// </summary>
        /// <param name="receptionBitrate">Incomming reception bit rate counter</param>
        private void SetReceptionBitRate(BitRate receptionBitrate)
        {
            if (m_isDisposed)
            {
                return;
            }

            try
            {
                m_bitRateReceived.RawValue = (long)receptionBitrate.BitsPerSecond;
            }
            catch (Exception ex)
            {
                m_logger.TraceError(ex, ex.Message);
            }
        }

        #endregion
    }
}
