/*
 * The pan, tilt and zoom the user gave a camera by moving its field of view on the map.
 */
using System;

namespace Lantedor.Platform.Maps.Controls
{
    public class FieldOfViewAdornerPtzArgs : EventArgs
    {
        public FieldOfViewAdornerPtzArgs(Guid entityId, double pan, double tilt, double zoom)
        {
            EntityId = entityId;
            Pan = pan;
            Tilt = tilt;
            Zoom = zoom;
        }

        public Guid EntityId { get; }

        public double Pan { get; }

        public double Tilt { get; }

        public double Zoom { get; }
    }
}
