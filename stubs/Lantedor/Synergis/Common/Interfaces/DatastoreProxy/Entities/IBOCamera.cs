// Stand-in for the directory client's entity contract (the framework assembly is not here): a camera, encoded by a video unit.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOCamera : IBOEntity
    {
        /// <summary>
        /// The video unit that encodes the camera.
        /// </summary>
        Guid Unit { get; }

        /// <summary>
        /// The video encoder device of the unit that streams the camera.
        /// </summary>
        Guid VideoEncoderDevice { get; }

        /// <summary>
        /// Whether the camera is a ghost (kept for its archives after its unit was removed).
        /// </summary>
        bool IsGhostCamera { get; }

        /// <summary>
        /// The time zone of the place the camera films, in which its times are shown.
        /// </summary>
        System.TimeZoneInfo TimeZone { get; }

        /// <summary>
        /// True for a camera that pans, tilts and zooms.
        /// </summary>
        bool IsPtz { get; }

        /// <summary>
        /// The streams of the camera that a client of a network reaches.
        /// </summary>
        CameraStreams GetStreams(Guid networkId);
    }
}
