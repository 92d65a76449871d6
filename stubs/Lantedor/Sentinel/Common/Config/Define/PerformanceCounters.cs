// Stand-in for the framework's performance counters (the framework assembly is not here; Windows performance counters
// are not either): the counters of the streaming roles, by
// category. Creating a category here only checks that it is one of these.
using System;
using Lantedor.Diagnostics.Performance;

namespace Lantedor.Sentinel.Common.Config.Define
{
    /// <summary>
    /// Holds, in two nested classes, static counter definitions, each built from its class's
    /// category constant and a counter name. CreateCounter accepts exactly the MediaRouter and
    /// Redirectors class types and throws ArgumentException for any other type. That includes a
    /// null type, since null fails both comparisons. RecreateCounterIfNeeded only calls
    /// CreateCounter, so it accepts and rejects the same types.
    /// </summary>
    public static class PerformanceCounters
    {
        public static class MediaRouter
        {
            private const string Category = "Media Router";

            public static readonly PerformanceCounterDefinition DescribeRequests = new PerformanceCounterDefinition(Category, "Describe requests");
            public static readonly PerformanceCounterDefinition DescribeRequestErrors = new PerformanceCounterDefinition(Category, "Describe request errors");
            public static readonly PerformanceCounterDefinition AverageDescribeTime = new PerformanceCounterDefinition(Category, "Average describe time");
            public static readonly PerformanceCounterDefinition DescribeRequestRate = new PerformanceCounterDefinition(Category, "Describe requests/sec");
            public static readonly PerformanceCounterDefinition GetParameterRequests = new PerformanceCounterDefinition(Category, "Get parameter requests");
            public static readonly PerformanceCounterDefinition GetParameterRequestErrors = new PerformanceCounterDefinition(Category, "Get parameter request errors");
            public static readonly PerformanceCounterDefinition AverageGetParameterTime = new PerformanceCounterDefinition(Category, "Average get parameter time");
            public static readonly PerformanceCounterDefinition GetParameterRequestRate = new PerformanceCounterDefinition(Category, "Get parameter requests/sec");
            public static readonly PerformanceCounterDefinition SetupRequests = new PerformanceCounterDefinition(Category, "Setup requests");
            public static readonly PerformanceCounterDefinition SetupRequestErrors = new PerformanceCounterDefinition(Category, "Setup request errors");
            public static readonly PerformanceCounterDefinition AverageSetupTime = new PerformanceCounterDefinition(Category, "Average setup time");
            public static readonly PerformanceCounterDefinition SetupRequestRate = new PerformanceCounterDefinition(Category, "Setup requests/sec");
            public static readonly PerformanceCounterDefinition AnnounceRequests = new PerformanceCounterDefinition(Category, "Announce requests");
            public static readonly PerformanceCounterDefinition AnnounceRequestErrors = new PerformanceCounterDefinition(Category, "Announce request errors");
            public static readonly PerformanceCounterDefinition AverageAnnounceTime = new PerformanceCounterDefinition(Category, "Average announce time");
            public static readonly PerformanceCounterDefinition AnnounceRequestRate = new PerformanceCounterDefinition(Category, "Announce requests/sec");
            public static readonly PerformanceCounterDefinition GlobalRequestRate = new PerformanceCounterDefinition(Category, "Requests/sec");
            public static readonly PerformanceCounterDefinition GlobalRefusedRequestRate = new PerformanceCounterDefinition(Category, "Refused requests/sec");
            public static readonly PerformanceCounterDefinition GlobalRequestCount = new PerformanceCounterDefinition(Category, "Requests");
            public static readonly PerformanceCounterDefinition GlobalRefusedRequestCount = new PerformanceCounterDefinition(Category, "Refused requests");
        }

        public static class Redirectors
        {
            private const string Category = "Redirectors";

            public static readonly PerformanceCounterDefinition DescribeRequests = new PerformanceCounterDefinition(Category, "Describe requests");
            public static readonly PerformanceCounterDefinition AverageDescribeTime = new PerformanceCounterDefinition(Category, "Average describe time");
            public static readonly PerformanceCounterDefinition SetupRequests = new PerformanceCounterDefinition(Category, "Setup requests");
            public static readonly PerformanceCounterDefinition AverageSetupTime = new PerformanceCounterDefinition(Category, "Average setup time");
            public static readonly PerformanceCounterDefinition RtpPacketLost = new PerformanceCounterDefinition(Category, "RTP packets lost");
            public static readonly PerformanceCounterDefinition RtpPacketreceived = new PerformanceCounterDefinition(Category, "RTP packets received");
            public static readonly PerformanceCounterDefinition BitRateSent = new PerformanceCounterDefinition(Category, "Bit rate sent");
            public static readonly PerformanceCounterDefinition BitRateReceived = new PerformanceCounterDefinition(Category, "Bit rate received");
            public static readonly PerformanceCounterDefinition BitRateSentLive = new PerformanceCounterDefinition(Category, "Live bit rate sent");
            public static readonly PerformanceCounterDefinition BitRateSentPlayback = new PerformanceCounterDefinition(Category, "Playback bit rate sent");
        }

        public static void CreateCounter(Type category)
        {
            if (category != typeof(MediaRouter) && category != typeof(Redirectors))
            {
                throw new ArgumentException("Not a performance counter category: " + category, nameof(category));
            }
        }

        public static void RecreateCounterIfNeeded(Type category)
        {
            CreateCounter(category);
        }
    }
}
