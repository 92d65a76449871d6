// Stand-in for the WPF toolkit (not available here): the handle drawn on a point of a shape being edited, which the user drags.
using System.Windows.Controls.Primitives;

namespace Lantedor.Windows.Controls.SurfaceEditor.Thumbs
{
    public class AnchorPointThumb : Thumb
    {
        /// <summary>
        /// The width and height of the handle.
        /// </summary>
        public double AnchorPointThumbSize
        {
            get { return Width; }
            set
            {
                Width = value;
                Height = value;
            }
        }
    }
}
