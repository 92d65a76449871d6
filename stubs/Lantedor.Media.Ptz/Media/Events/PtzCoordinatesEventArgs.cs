// Stand-in for the media library's PTZ coordinates managers (not available here): the position a PTZ camera reported.
using System;
using Lantedor.StreamManagement;

namespace Lantedor.Media.Events
{
    public class PtzCoordinatesEventArgs : EventArgs
    {
        public PtzCoordinatesEventArgs(Guid cameraGuid, PtzCoordinates coordinates)
        {
            CameraGuid = cameraGuid;
            Coordinates = coordinates;
        }

        public Guid CameraGuid { get; }

        public PtzCoordinates Coordinates { get; }
    }
}
