// Stand-in for the video-surveillance framework (not available here): the protocol versions from which features are sent.
using System;

namespace Lantedor.VideoSurveillance.Common
{
    public static class FeatureVersions
    {
        public static readonly Version NStream = new Version(5, 3);

        public static readonly Version StreamEncryption = new Version(5, 4);

        public static readonly Version FusionStreamVersion = new Version(5, 4);

        public static readonly Version UnitReplacementOrigin = new Version(5, 5);

        public static readonly Version BoschWatermarking = new Version(5, 6);

        public static readonly Version ArchiveConsolidation = new Version(5, 7);

        public static readonly Version PrivacyProtection = new Version(5, 8);
    }
}
