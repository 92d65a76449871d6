// Stand-in for the framework (the framework assembly is not here): the video encoder device of a video unit, which feeds a camera.
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOVideoEncoderDevice : IBODevice
    {
        /// <summary>
        /// The camera that the encoder feeds, or Guid.Empty.
        /// </summary>
        Guid CameraId { get; }
    }
}
