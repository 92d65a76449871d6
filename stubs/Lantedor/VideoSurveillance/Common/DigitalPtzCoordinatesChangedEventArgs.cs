// Stand-in for the video framework (the framework assembly is not here): the digital pan, tilt and zoom of a view changed.
using System;

namespace Lantedor.VideoSurveillance.Common
{
    public class DigitalPtzCoordinatesChangedEventArgs : EventArgs
    {
        public DigitalPtzCoordinatesChangedEventArgs(DigitalPtzCoordinates coordinates)
        {
            Coordinates = coordinates;
        }

        public DigitalPtzCoordinates Coordinates { get; }
    }
}
