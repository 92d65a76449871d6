/*
 * Gives handlers a restored view-window rectangle together with its digital PTZ coordinates; both
 * are set only by the constructor and are read-only afterward.
 */
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    using System;
    using System.Windows;

    using Lantedor.VideoSurveillance.Common;

    public class ViewWindowRestoredEventArgs : EventArgs
    {
        public Rect ViewWindow { get; private set; }

        public DigitalPtzCoordinates DigitalPtzCoordinates { get; private set; }

        public ViewWindowRestoredEventArgs(Rect viewWindow, DigitalPtzCoordinates digitalPtzCoordinates)
        {
            this.ViewWindow = viewWindow;
            this.DigitalPtzCoordinates = digitalPtzCoordinates;
        }
    }
}
