// Stand-in for the framework's stream types (the framework assembly is not here): the guids that name the kinds
// of streams of a camera, with their friendly names.
using System;
using System.Collections.Generic;

namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    public static class StreamingType
    {
        public static readonly Guid Live = new Guid("6f3a1c52-1d0e-4b57-9c3e-2a61c0f0a001");
        public static readonly Guid Archiving = new Guid("6f3a1c52-1d0e-4b57-9c3e-2a61c0f0a002");
        public static readonly Guid Export = new Guid("6f3a1c52-1d0e-4b57-9c3e-2a61c0f0a003");
        public static readonly Guid Ptz = new Guid("6f3a1c52-1d0e-4b57-9c3e-2a61c0f0a004");
        public static readonly Guid OriginalVideo = new Guid("6f3a1c52-1d0e-4b57-9c3e-2a61c0f0a005");
        public static readonly Guid AudioIn = new Guid("6f3a1c52-1d0e-4b57-9c3e-2a61c0f0a006");
        public static readonly Guid AudioOut = new Guid("6f3a1c52-1d0e-4b57-9c3e-2a61c0f0a007");
        public static readonly Guid Overlay = new Guid("6f3a1c52-1d0e-4b57-9c3e-2a61c0f0a008");

        private static readonly Dictionary<Guid, string> s_names = new Dictionary<Guid, string>
        {
            { Live, "Live" },
            { Archiving, "Archiving" },
            { Export, "Export" },
            { Ptz, "Ptz" },
            { OriginalVideo, "OriginalVideo" },
            { AudioIn, "AudioIn" },
            { AudioOut, "AudioOut" },
            { Overlay, "Overlay" },
        };

        /// <summary>
        /// The stream type's name, or the guid itself when it names no known type.
        /// </summary>
        public static string FriendlyName(Guid streamingType)
        {
            return s_names.TryGetValue(streamingType, out string name) ? name : streamingType.ToString();
        }

        public static bool IsAudio(Guid streamingType)
        {
            return streamingType == AudioIn || streamingType == AudioOut;
        }

        public static bool IsOverlayStream(Guid streamingType)
        {
            return streamingType == Overlay;
        }
    }
}
