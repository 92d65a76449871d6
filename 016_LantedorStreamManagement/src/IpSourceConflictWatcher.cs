using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Permissions;
using Lantedor.Net;

namespace Lantedor.StreamManagement
{
	internal class IpSourceConflictEventArgs : EventArgs
	{
		public IEnumerable<IPEndPoint> StreamSources { get; private set; }

		internal IpSourceConflictEventArgs(IEnumerable<IPEndPoint> streamSources)
		{
			StreamSources = streamSources;
		}
	}

	internal sealed class IpSourceConflictWatcher
	{
		private const int IpRefreshCountThreshold = 4;
		private const int IpRefreshTimeThreshold = 5; //seconds

		private DateTime m_ipSourceRefreshTime = DateTime.MinValue;
		private int m_ipSourceRefreshCount;
		private IPEndPoint m_lastAddress = new IPEndPoint(IPAddress.None, 0);

		public IList<IPEndPoint> StreamSources { get; private set; }

		public bool IsIpSourceConflictDetected { get; private set; }

		public event EventHandler<IpSourceConflictEventArgs> IpSourceConflictDetected;

		public IpSourceConflictWatcher()
		{
			Reset();
		}

		/// <summary>
		/// Check if multiple senders are sending their streams on the same destination IP and port.
		/// Raise IpSourceConflictDetected if detected. This can happen when source messages from a newly registered
		/// archiver didn't reach this stream streamSourceProxy before "commandsRetrialTimeInSeconds".
		/// Playback will fail because it can play many streams at the same time.
		/// Call this function each time the stream source is updated.
		/// </summary>
		/// <param name="streamSource">The IP end point.</param>
		/// <param name="timeout">The timeout in seconds.</param>
		public void CheckForIpSourceConflict(IPEndPoint streamSource, int timeout = IpRefreshTimeThreshold)
		{
			// Do not validate multicast address since they could be the same (distributed archiving).
			if (streamSource.Address.IsMulticast())
				return;

			// Check if new IP received
			if (m_ipSourceRefreshCount == 0)
			{
				m_ipSourceRefreshTime = DateTime.UtcNow;
			}

			if (!StreamSources.Contains(streamSource))
			{
				StreamSources.Add(streamSource);
			}

			if (!streamSource.Equals(m_lastAddress))
			{
				m_lastAddress = streamSource;
				m_ipSourceRefreshCount++;
			}

			// Check for IP conflicts every 'x' seconds (IpRefreshTimeThreshold) because the playback
			// source may send messages at 1Hz and view source might send messages at 0.5Hz.
			// As a hysteresis mean, we also verify the number of refreshes being made in 'x' seconds (IpRefreshCountThreshold)
			// since it is very improbable that playback and live sources invert their addresses.
			// If this thing fails to see an IP conflict, then we already have more serious issues.
			if ((DateTime.UtcNow - m_ipSourceRefreshTime).TotalSeconds > timeout)
			{
				if (!IsIpSourceConflictDetected && StreamSources.Count > 1 && m_ipSourceRefreshCount > IpRefreshCountThreshold)
				{
					IsIpSourceConflictDetected = true;
					RaisedConflictDetected(StreamSources.ToList());
				}
				else if (IsIpSourceConflictDetected && StreamSources.Count == 1)
				{
					IsIpSourceConflictDetected = false;
					RaisedConflictDetected(new IPEndPoint[0]);
				}

				m_ipSourceRefreshCount = 0;
				m_ipSourceRefreshTime = DateTime.MinValue;
				StreamSources.Clear();
				m_lastAddress = new IPEndPoint(0, 0);
			}
		}

		public void Reset()
		{
			bool wasConflictDetected = IsIpSourceConflictDetected;
			m_ipSourceRefreshCount = 0;
			m_ipSourceRefreshTime = DateTime.MinValue;
			IsIpSourceConflictDetected = false;

			if (StreamSources == null)
				StreamSources = new List<IPEndPoint>();
			StreamSources.Clear();
			m_lastAddress = new IPEndPoint(0, 0);

			if (wasConflictDetected)
			{
				RaisedConflictDetected(new IPEndPoint[0]);
			}
		}

		private void RaisedConflictDetected(IEnumerable<IPEndPoint> ipSources)
		{
			var handler = IpSourceConflictDetected;
			if (handler != null) handler(this, new IpSourceConflictEventArgs(ipSources));
		}
	}
}
