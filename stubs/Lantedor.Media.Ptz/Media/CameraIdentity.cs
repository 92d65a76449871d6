// Stand-in for the media library's PTZ coordinates managers (not available here): a camera as the PTZ managers know
// it: the camera, its video encoder and the network the client reaches it on.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Media
{
    public struct CameraIdentity : IEquatable<CameraIdentity>
    {
        public CameraIdentity(Guid cameraId, Guid encoderId, Guid networkId)
        {
            CameraId = cameraId;
            EncoderId = encoderId;
            NetworkId = networkId;
        }

        public Guid CameraId { get; }

        public Guid EncoderId { get; }

        public Guid NetworkId { get; }

        /// <summary>
        /// The identity of a camera of the directory, with the video encoder it is encoded by.
        /// </summary>
        public static CameraIdentity Build(IDatastoreProxy proxy, Guid cameraId, Guid networkId)
        {
            var camera = proxy?.EntityManager.GetEntity<IBOCamera>(cameraId);
            return new CameraIdentity(cameraId, camera?.VideoEncoderDevice ?? Guid.Empty, networkId);
        }

        public bool Equals(CameraIdentity other)
        {
            return CameraId == other.CameraId && EncoderId == other.EncoderId && NetworkId == other.NetworkId;
        }

        public override bool Equals(object obj)
        {
            return obj is CameraIdentity other && Equals(other);
        }

        public override int GetHashCode()
        {
            return CameraId.GetHashCode() ^ EncoderId.GetHashCode();
        }
    }
}
