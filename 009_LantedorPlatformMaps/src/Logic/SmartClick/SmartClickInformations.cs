/*
 * What a smart click asks of a camera on a map: where it stands and how high, where it looks and how wide, how far it
 * sees, whether it can turn and whether its field of view is shown.
 */
namespace Lantedor.Platform.Maps.Logic.SmartClick
{
    public class SmartClickInformations
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Altitude { get; set; }

        /// <summary>
        /// The direction the camera looks, in degrees clockwise from up.
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// The horizontal field of view, in degrees.
        /// </summary>
        public double HFov { get; set; }

        /// <summary>
        /// How far the camera sees, in meters.
        /// </summary>
        public double DetectionRadius { get; set; }

        public bool CanRotate { get; set; }

        public bool IsFieldOfViewAvailable { get; set; }
    }
}
