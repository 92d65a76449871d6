/*
 * Carries the details of one stream transmission: destination endpoint, transport, session, stream
 * identifier, TCP interleaved sender, ports and flags. The URI is fixed by the constructor; every
 * other value can be set. Also declares an internal exception used for unicast port allocation
 * failures.
 */
using Lantedor.Net;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Utils;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.NetworkInformation;

namespace Lantedor.StreamManagement
{
	public sealed class TransmissionInfo
	{
		public Version ClientVersion { get; set; }

		public IPEndPoint EndPoint { get; set; }

		public PhysicalAddress NetworkInterface { get; set; }

		public string Session { get; set; }

		public int StreamIdentifier { get; set; }

		public IRtspInterleavedSender TcpCallback { get; set; }

		public Sentinel.Common.Config.Enumerations.NetworkTransports Transport { get; set; }

		public Uri Uri
		{ get; private set; }

		public bool ForceUdpBind { get; set; }

		public bool IsLocalNetworkTraffic { get; set; }

		public int RtspPort { get; set; }

		public int RtpPort { get; set; }

		/// <summary>
		/// The defaults are no UDP bind forcing, PhysicalAddress.None for the interface, and client
		/// version 1.0.
		/// </summary>
		public TransmissionInfo(Uri uri)
		{
			Uri = uri;
			ForceUdpBind = false;
			NetworkInterface = PhysicalAddress.None;
			ClientVersion = new Version(1, 0);
		}

		public override string ToString()
		{
			// Formats as endpoint, stream identifier and transport with the session in brackets. A
			// null endpoint or session prints as empty text.
			return string.Format("{0} - {1} - {2} [{3}]", EndPoint, StreamIdentifier, Transport, Session);
		}
	}

	internal sealed class UnicastPortAllocationException : Exception
	{
		internal UnicastPortAllocationException(string message) : base(message)
		{
		}
	}
}
