/*
 * Checks when MulticastInterleavedRedirector completes a fan-out send. Connect registers a viewer
 * whose PendingSender keeps each send open until CompleteAll, so the test decides when sends end.
 * Send pushes four bytes on channel 1. The second test adds a connection after the send has begun
 * and expects that ending the first sender's sends is enough, so a connection added during a send
 * is not waited on.
 */
using System;
using System.Collections.Generic;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.StreamManagement;
using Xunit;

namespace Lantedor.Tests.StreamManagement
{
    public class MulticastInterleavedRedirectorTests
    {
        private readonly MulticastInterleavedRedirector m_redirector = new MulticastInterleavedRedirector();

        /// <summary>
        /// The session name also forms the URI path, giving each connection its own URI.
        /// </summary>
        private PendingSender Connect(string session)
        {
            var sender = new PendingSender();
            m_redirector.AddConnection(new TransmissionInfo(new Uri("rtsp://viewer/" + session)) { Session = session, TcpCallback = sender });
            return sender;
        }

        private IAsyncResult Send()
        {
            return m_redirector.BeginSendData(1, new byte[4], 0, 4, null, null);
        }

        [Fact]
        public void BeginSendData_WithoutConnection_CompletesAtOnce()
        {
            // With no connection nothing is pending, so the result is already complete when it is
            // returned.
            Assert.True(Send().IsCompleted);
        }

        [Fact]
        public void BeginSendData_CompletesOnceEveryStartedSendEnds_EvenIfAConnectionIsAddedMeanwhile()
        {
            PendingSender first = Connect("viewer-1");
            IAsyncResult result = Send();
            Connect("viewer-2");

            first.CompleteAll();

            Assert.True(result.IsCompleted);
        }

        /// <summary>
        /// A sender whose sends end when the test says so.
        /// </summary>
        private sealed class PendingSender : IRtspInterleavedSender
        {
            /// <summary>
            /// Each result handed out by BeginSendData, held open until CompleteAll.
            /// </summary>
            private readonly List<AsyncResult> m_pending = new List<AsyncResult>();

            public bool IsValid => true;

            /// <summary>
            /// Synchronous sends do nothing.
            /// </summary>
            public void SendData(int identifier, byte[] data, int offset, int datasize)
            {
            }

            public IAsyncResult BeginSendData(int identifier, byte[] data, int offset, int datasize, AsyncCallback callback, object state)
            {
                var result = new AsyncResult(callback, state);
                m_pending.Add(result);
                return result;
            }

            public void EndSendData(IAsyncResult asyncResult)
            {
                ((AsyncResult)asyncResult).EndInvoke();
            }

            public void Disconnect()
            {
            }

            public void CompleteAll()
            {
                // Ends the sends started so far, that is, the results in the list at the time of
                // the call.
                m_pending.ForEach(result => result.Complete(null));
            }
        }
    }
}
