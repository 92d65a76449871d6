/*
 * Covers the streaming infrastructure: the static unicast port allocator, serialization and
 * merging of agent status reports, detection of two IP sources alternating on one stream, and the
 * streaming performance counters. The allocator is process-wide state, so each port test sets its
 * own range and releases every port in a finally block, leaving nothing bound for other tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Lantedor.StreamManagement;
using Lantedor.StreamManagement.StreamingStatus;
using Lantedor.StreamManagement.StreamingStatus.RtspEvents;
using Xunit;

namespace Lantedor.Tests.StreamManagement
{
    public class StreamingTests
    {
        [Fact]
        public void UnicastPorts_AreHandedOutOnceWithABoundSocket_AndRunOut()
        {
            // The range is inclusive, so it holds three ports: the third request succeeds and the
            // fourth throws.
            UnicastPortAllocator.SetRange(47300, 47302);
            try
            {
                int first = UnicastPortAllocator.GetPort("first");
                int second = UnicastPortAllocator.GetPort("second");
                // The socket returned for an allocated port must be bound to exactly that port.
                Socket socket = UnicastPortAllocator.GetSocketForPort(first, AddressFamily.InterNetwork);

                Assert.NotEqual(first, second);
                Assert.InRange(first, 47300, 47302);
                Assert.Equal(first, ((IPEndPoint)socket.LocalEndPoint).Port);

                UnicastPortAllocator.GetPort("third");
                // The third allocation used up the range, so this request must throw
                // UnicastPortAllocationException.
                Assert.Throws<UnicastPortAllocationException>(() => UnicastPortAllocator.GetPort("fourth"));

                UnicastPortAllocator.ReleasePort(second);
                // The released port is the only free one, so it must be handed out again.
                Assert.Equal(second, UnicastPortAllocator.GetPort("again"));
            }
            finally
            {
                UnicastPortAllocator.ReleaseAllPorts();
            }
        }

        [Fact]
        public void UnicastPorts_SkipPortsTakenOutsideTheAllocator()
        {
            // This socket holds the first port of the range for the whole check, so the allocator
            // is expected to skip to the next port.
            using (var other = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                other.Bind(new IPEndPoint(IPAddress.Any, 47310));
                UnicastPortAllocator.SetRange(47310, 47312);
                try
                {
                    Assert.Equal(47311, UnicastPortAllocator.GetPort("next", createSocket: false));
                }
                finally
                {
                    UnicastPortAllocator.ReleaseAllPorts();
                }
            }
        }

        [Fact]
        public void AgentStatus_RoundTrip_KeepsTheRedirectorChain()
        {
            var status = new AgentStatus();
            // The redirectors chain by session: the first outputs to viewer-1, and the second
            // reads viewer-1 and outputs to viewer-2.
            status.Redirectors.Add(Redirector("archiver-session", "viewer-1"));
            status.Redirectors.Add(Redirector("viewer-1", "viewer-2"));
            status.Archivers.Add(new ArchiverStatus { Session = "archiver-session", LatestRtspEvents = new List<IRtspEvent> { new PlayEvent("PLAY", RtspEvent.RequestType.Sent) } });

            // Every later check runs against the deserialized copy, so each one also tests the
            // round trip.
            AgentStatus read = AgentStatus.Deserialize(status.Serialize());

            Assert.Equal(new[] { "archiver-session" }, read.GetArchiverSessions());
            // Starting from the archiver session, the chain's single child is the second
            // redirector, whose output session is viewer-2.
            Assert.Equal("viewer-2", read.GetRedirectorChainFromOutputSession("archiver-session").Children.Single().Status.StreamOutputStatus.NetworkOutptuts.Single().Session);
            // The event keeps its concrete PlayEvent type through serialization.
            Assert.IsType<PlayEvent>(read.GetArchiver("archiver-session").LatestRtspEvents.Single());
            Assert.Equal(new IPEndPoint(IPAddress.Parse("10.0.0.1"), 554), read.Redirectors[0].StreamOutputStatus.NetworkOutptuts[0].RemoteEndPoint);
        }

        [Fact]
        public void AgentStatus_Combine_JoinsTheErrors()
        {
            var status = new AgentStatus { Error = "first" };
            status.Combine(new AgentStatus { Error = "second" });

            // The errors are joined with a blank line between them.
            Assert.Equal("first\r\n\r\nsecond", status.Error);
        }

        [Fact]
        public void IpSourceConflict_IsRaisedWhenTwoSourcesKeepAlternating()
        {
            var watcher = new IpSourceConflictWatcher();
            var raised = new List<int>();
            watcher.IpSourceConflictDetected += (sender, e) => raised.Add(e.StreamSources.Count());
            var first = new IPEndPoint(IPAddress.Parse("10.0.0.1"), 5000);
            var second = new IPEndPoint(IPAddress.Parse("10.0.0.2"), 5000);

            // Five alternating reports with the default timeout must not flag a conflict.
            for (int i = 0; i < 5; i++)
            {
                watcher.CheckForIpSourceConflict(i % 2 == 0 ? first : second);
            }
            Assert.False(watcher.IsIpSourceConflictDetected);

            // With timeout -1 a further report flags the conflict, and the event carries both
            // sources.
            watcher.CheckForIpSourceConflict(second, timeout: -1);

            Assert.True(watcher.IsIpSourceConflictDetected);
            Assert.Equal(2, raised.First());

            // After a report from a third endpoint, Reset clears the flag, and the last event
            // raised is expected to carry no sources.
            watcher.CheckForIpSourceConflict(new IPEndPoint(IPAddress.Parse("239.0.0.1"), 5000), timeout: -1);
            watcher.Reset();
            Assert.False(watcher.IsIpSourceConflictDetected);
            Assert.Equal(0, raised.Last());
        }

        [Fact]
        public void PerformanceCounters_RecordTheStreamingRates()
        {
            using (var counters = new StreamingPerformanceCounter())
            {
                // Opens the redirector lost-packet counter directly, so its raw value can be read
                // after the updates.
                var before = Lantedor.Sentinel.Common.Config.Define.PerformanceCounters.Redirectors.RtpPacketLost.Open<Lantedor.Diagnostics.Performance.NumberOfPerformanceCounter>();

                // Expected totals after both updates: a lost-packet raw value of 5 and an incoming
                // bit rate of 1500, the sum of 1000 and 500.
                counters.Update("first", new Lantedor.Network.BitRate(1000), 3, 10);
                counters.Update("second", new Lantedor.Network.BitRate(500), 2, 5);

                Assert.Equal(5, before.RawValue);
                Assert.Equal(1500, counters.IncommingBitRate);
            }
        }

        /// <summary>
        /// Builds a redirector that reads from the input session and writes to a single network
        /// output carrying the output session and a fixed endpoint.
        /// </summary>
        private static RedirectorStatus Redirector(string input, string output)
        {
            var redirector = new RedirectorStatus();
            redirector.StreamInputStatus.NetworkInputStatus.Session = input;
            redirector.StreamOutputStatus.NetworkOutptuts.Add(new NetworkOutputStatus { Session = output, RemoteEndPoint = new IPEndPoint(IPAddress.Parse("10.0.0.1"), 554) });
            return redirector;
        }
    }
}
