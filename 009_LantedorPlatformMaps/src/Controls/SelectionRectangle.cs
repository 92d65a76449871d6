/*
 * The rectangle the user draws on the map host to select (lasso) or to smart click an area; placed on a canvas.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantedor.Platform.Maps.Controls
{
    public class SelectionRectangle : Border
    {
        public SelectionRectangle()
        {
            BorderThickness = new Thickness(1);
            IsHitTestVisible = false;
        }

        public Brush StrokeColor
        {
            get { return BorderBrush; }
            set { BorderBrush = value; }
        }

        public Brush FillColor
        {
            get { return Background; }
            set { Background = value; }
        }

        /// <summary>
        /// The left of the rectangle on its canvas.
        /// </summary>
        public double X => Canvas.GetLeft(this);

        /// <summary>
        /// The top of the rectangle on its canvas.
        /// </summary>
        public double Y => Canvas.GetTop(this);
    }
}
