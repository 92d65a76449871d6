/*
 * Where the user smart clicked on a map: a pixel, and the size of the area dragged around it (empty for a click).
 */
using System.Windows;

namespace Lantedor.Platform.Maps
{
    public class SmartClickPosition
    {
        public SmartClickPosition(double x, double y)
            : this(x, y, Size.Empty)
        {
        }

        public SmartClickPosition(double x, double y, Size smartDragSize)
        {
            X = x;
            Y = y;
            SmartDragSize = smartDragSize.IsEmpty ? new Size(0, 0) : smartDragSize;
        }

        public double X { get; }

        public double Y { get; }

        /// <summary>
        /// The size of the dragged area; zero for a click.
        /// </summary>
        public Size SmartDragSize { get; }
    }
}
