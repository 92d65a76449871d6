/*
 * Fans interleaved RTSP data out to every registered connection, keyed by session id, so one data
 * source can feed several TCP clients. Adding, finding and removing connections share one lock,
 * and that lock is also held while sending, so the set of targets cannot change during a send. The
 * asynchronous send starts one inner send per connection and completes its own AsyncResult once
 * all of them succeed, or on the first failure. The response, announce, drop and registration
 * members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Client;
using Lantedor.Net.Streaming.Rtsp.Server;
using Lantedor.Net.Streaming.Rtsp.Message.Requests;


namespace Lantedor.StreamManagement
{
	/// <summary>
	/// Redirect multiple data from Interleaved handler. It is useful when playback of multiple streams comes from one playback session.
	/// </summary>
	public sealed class MulticastInterleavedRedirector : IRtspServerCallback, IRtspInterleavedSender, IRtspInterleavedRegistration
	{
		/// <summary>
		/// Maps a session id to its connection; every send goes to each value in this map.
		/// </summary>
		private readonly Dictionary<string, TransmissionInfo> m_connections = new Dictionary<string, TransmissionInfo>();
		private readonly object m_lock = new object();

		public bool IsValid
		{
			get { return true; }
		}

		public void AddConnection(TransmissionInfo info)
		{
			lock (m_lock)
			{
				TransmissionInfo transInfo;
				// A connection whose session is already present is ignored, and the first one
				// registered is kept.
				if (!m_connections.TryGetValue(info.Session, out transInfo))
					m_connections.Add(info.Session, info);
			}
		}

		public TransmissionInfo GetConnection(string session)
		{
			TransmissionInfo transmissionInfo = null;
			lock (m_lock)
			{
				m_connections.TryGetValue(session, out transmissionInfo);
			}
			return transmissionInfo;
		}

		public void RemoveConnection(string session)
		{
			lock (m_lock)
			{
				m_connections.Remove(session);
			}
		}


		public void SendData(int identifier, byte[] data, int offset, int datasize)
		{
			lock (m_lock)
			{
				foreach (var transmissionInfo in m_connections.Values)
				{
					// Sends one connection after another while holding the lock, so a slow
					// connection delays the rest and blocks add and remove calls until it returns.
					transmissionInfo.TcpCallback.SendData(identifier, data, offset, datasize);
				}
			}
		}

		public IAsyncResult BeginSendData(int identifier, byte[] data, int offset, int datasize, AsyncCallback callback, object state)
		{
			var result = new AsyncResult(callback, state);
			SendDataAsyncContext resultContext = new SendDataAsyncContext(result);

			lock (m_lock)
			{
				// Captured once under the lock; each inner completion compares the success count
				// with this number. E.g. with three connections, the third successful EndSendData
				// raises the count to 3 and completes the outer result.
				int expectedResultsCount = m_connections.Count;

				foreach (var transmissionInfo in m_connections.Values)
				{
					IRtspInterleavedSender rtspCallback = transmissionInfo.TcpCallback;

					rtspCallback.BeginSendData(identifier, data, offset, datasize, ar =>
					{
						// The context comes back through the state argument, so this cast depends
						// on the inner sender passing state through to its callback.
						var ctx = (SendDataAsyncContext)ar.AsyncState;

						try
						{
							rtspCallback.EndSendData(ar);

							ctx.OnResultReceived();
							ctx.Complete(expectedResultsCount);
						}
						catch (Exception ex)
						{
							ctx.Complete(ex);
						}
					}, resultContext);
				}

				// With no connections no inner callback will ever run, so the result has to be
				// completed here.
				if (m_connections.Count == 0)
				{
					result.Complete(null);
				}
			}
			return result;
		}

		public void EndSendData(IAsyncResult asyncResult)
		{
			((AsyncResult)asyncResult).EndInvoke();
		}

		public void Disconnect()
		{
		}

		public IAsyncResult BeginSendResponse(RtspMessageReceivedEventArgs rtspargs, RtspResponse response, bool compressBody, AsyncCallback callback, object state)
		{
			throw new NotSupportedException();
		}

		public IAsyncResult BeginSendAnnounce(RtspMessageReceivedEventArgs rtspargs, RtspAnnounceRequest announceRequest, AsyncCallback callback, object state)
		{
			throw new NotSupportedException();
		}

		public IAsyncResult BeginSendResponse(RtspMessageReceivedEventArgs rtspargs, RtspResponse response, AsyncCallback callback, object state)
		{
			throw new NotSupportedException();
		}

		public void DropConnection(RtspMessageReceivedEventArgs rtspargs)
		{
			throw new NotSupportedException();
		}

		public void DropConnection(RtspMessageReceivedEventArgs rtspargs, string reason)
		{
			throw new NotSupportedException();
		}

		public void DropConnection(RtspMessageReceivedEventArgs rtspargs, Playback.Rtcp.EndOfParticipationReasonToLeave reason)
		{
			throw new NotSupportedException();
		}

		public void EndSendAnnounce(RtspMessageReceivedEventArgs rtspargs, IAsyncResult asyncResult)
		{
			throw new NotSupportedException();
		}

		public void EndSendResponse(RtspMessageReceivedEventArgs rtspargs, IAsyncResult asyncResult)
		{
			throw new NotSupportedException();
		}

		public void SendErrorResponse(RtspMessageReceivedEventArgs rtspargs, Exception exception)
		{
			throw new NotSupportedException();
		}

		public void SendResponse(RtspMessageReceivedEventArgs rtspargs, RtspResponse response)
		{
			throw new NotSupportedException();
		}

		public void SendResponse(RtspMessageReceivedEventArgs rtspargs, RtspResponseStatusCodes status)
		{
			throw new NotSupportedException();
		}

		public void RegisterInterleavedCallback(int identifier, IRtspInterleavedReceiver receiver)
		{
			throw new NotSupportedException();
		}

		public void UnregisterInterleavedCallback(int identifier, IRtspInterleavedReceiver receiver)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Tracks one BeginSendData call. It counts successful inner sends and lets only the first
		/// completion, success or failure, finish the outer AsyncResult; after a failure has
		/// completed it, later successes still add to the count but change nothing.
		/// </summary>
		private class SendDataAsyncContext
		{
			private readonly AsyncResult m_asyncResult;
			private int m_count = 0;
			private int m_isCompleted = 0;

			public SendDataAsyncContext(AsyncResult asyncResult)
			{
				m_asyncResult = asyncResult;
			}

			public void OnResultReceived()
			{
				Interlocked.Increment(ref m_count);
			}

			public void Complete(int expectedResultCount)
			{
				// Exchange sets the flag to 1 and returns its old value, so only the first caller
				// that sees 0 completes the result.
				if (m_count >= expectedResultCount && Interlocked.Exchange(ref m_isCompleted, 1) == 0)
					m_asyncResult.Complete(null);
			}

			public void Complete(Exception ex)
			{
				if (Interlocked.Exchange(ref m_isCompleted, 1) == 0)
					m_asyncResult.Complete(ex);
			}
		}

	}
}
