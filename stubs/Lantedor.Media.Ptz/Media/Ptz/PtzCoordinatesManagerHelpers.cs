// Stand-in for the media library's PTZ coordinates managers (not available here): builds the command that sends a
// PTZ camera to a position (pan and tilt in degrees, zoom factor): a pan-tilt command that carries the position.
using System;
using Lantedor.StreamManagement;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Media.Ptz
{
    public static class PtzCoordinatesManagerHelpers
    {
        /// <summary>
        /// The command; values out of range (pan -180 to 180, tilt -90 to 90, zoom 1 or more) are brought into range and
        /// told in the error details (empty when none was).
        /// </summary>
        public static PtzCommand BuildPtzCommand(PtzCoordinatesType type, double pan, double tilt, double zoom, out string errorDetails)
        {
            errorDetails = string.Empty;
            if (type == PtzCoordinatesType.Absolute && (pan < -180 || pan > 180))
            {
                errorDetails += "Pan out of range: " + pan + ". ";
                pan = ((pan + 180) % 360 + 360) % 360 - 180;
            }
            if (tilt < -90 || tilt > 90)
            {
                errorDetails += "Tilt out of range: " + tilt + ". ";
                tilt = Math.Max(-90, Math.Min(90, tilt));
            }
            if (zoom < 1)
            {
                errorDetails += "Zoom out of range: " + zoom + ". ";
                zoom = 1;
            }
            var position = new PtzCoordinates(type, pan, tilt, zoom, Guid.Empty, Guid.Empty, null);
            return new PtzCommand(PtzCommandType.PanTilt, 0, 0, position.Serialize());
        }
    }
}
