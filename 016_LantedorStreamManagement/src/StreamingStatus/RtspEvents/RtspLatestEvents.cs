using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.StreamManagement.Common;

namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    /// <summary>
    /// Contains the latest rtsp events.s
    /// </summary>
    public sealed class RtspLatestEvents : IDisposable
    {
        // The number of events that should contain the SizedLimitedQueue.
        private const int DefaultSizeLimit = 7;

        // The size limited thread safe queue to contain the latest events.
        private readonly ThreadSafeSizeLimitedQueue<IRtspEvent> m_latestMessages;

        /// <summary>
        /// Create a new instance of RtspLatestEvents.
        /// </summary>
        public RtspLatestEvents()
        {
            m_latestMessages = new ThreadSafeSizeLimitedQueue<IRtspEvent>(DefaultSizeLimit);
        }

        /// <summary>
        /// Dispose RtspLatestEvents
        /// </summary>
        public void Dispose()
        {
            m_latestMessages.Clear();
            m_latestMessages.Dispose();
        }

        /// <summary>
        /// Add a RtspEvent to the latest rtsp events list.
        /// </summary>
        public void AddEvent(IRtspEvent rtspEvent)
        {
            m_latestMessages.Enqueue(rtspEvent);
        }

        /// <summary>
        /// Add a Setup rtspEvent to the latest rtsp events list.
        /// </summary>
        public void AddSetupEvent(string eventDesrciption, RtspEvent.RequestType requestType)
        {
            AddEvent(new SetupEvent(eventDesrciption, requestType));
        }

        /// <summary>
        /// Add a Describe rstpEvent to the latest rtsp events list.
        /// </summary>
        public void AddDescribeEvent(string eventDescription, RtspEvent.RequestType requestType)
        {
            AddEvent(new DescribeEvent(eventDescription, requestType));
        }

        /// <summary>
        /// Add a Teardown event to the latest rtsp events list.
        /// </summary>
        public void AddTeardownEvent(string eventDescribtion, RtspEvent.RequestType requestType)
        {
            AddEvent(new TeardownEvent(eventDescribtion, requestType));
        }

        /// <summary>
        /// Add a pause event to the latest rtsp events.
        /// </summary>
        public void AddPauseEvent(string eventDescribtion, RtspEvent.RequestType requestType)
        {
            AddEvent(new PauseEvent(eventDescribtion, requestType));
        }

        /// <summary>
        /// Add a play event to the latest rtsp events.
        /// </summary>
        public void AddPlayEvent(string eventDescribtion, RtspEvent.RequestType requestType)
        {
            AddEvent(new PlayEvent(eventDescribtion, requestType));
        }

        /// <summary>
        /// Add an Error event to the latest rtsp events list.
        /// </summary>
        public void AddErrorEvent(string eventDescribtion)
        {
            AddEvent(new ErrorEvent(eventDescribtion, RtspEvent.RequestType.None));
        }

        /// <summary>
        /// Gets the latest N rtsp events.
        /// </summary>
        public List<IRtspEvent> GetEvents()
        {
            return m_latestMessages.ToList();
        }
    }
}
