// Stand-in for the video framework (the framework assembly is not here): the pan, tilt and zoom of a digital (dewarped)
// view of a camera.
namespace Lantedor.VideoSurveillance.Common
{
    public class DigitalPtzCoordinates
    {
        public double Pan { get; set; }

        public double Tilt { get; set; }

        public double Zoom { get; set; }
    }
}
