/*
 * Right-hand counterpart of the end handle: it mirrors the angle rule by subtracting the drag
 * rotation from the half angle before doubling.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Lantedor.Platform.Maps.Thumbs
{
    /// <summary>
    /// Represents the Start arc thumb of the field of view, the arc thumb are direction thumb that represents the 
    /// owner of the field of view, the end and start are handle to jump to the next or previous angle by 2 degree
    /// </summary>
    public class FieldOfViewArcThumbStart : FieldOfViewArcThumbExtremity
    {
        static FieldOfViewArcThumbStart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FieldOfViewArcThumbStart), new FrameworkPropertyMetadata(typeof(FieldOfViewArcThumbStart)));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has the named part, its style replaces this thumb's style.
            var element = Template.FindName("PART_AnchorPointThumbStart", this) as Lantedor.Windows.Controls.SurfaceEditor.Thumbs.AnchorPointThumb;
            if (element != null)
            {
                this.Style = element.Style;
            }
        }

        /// <summary>
        /// Representation of the angle of the right end arc point of the Field of View arc thumb
        /// </summary>
        /// <param name="initialAngle"></param>
        /// <param name="rotate"></param>
        /// <returns></returns>
        public override double GetAngleOfView(double initialAngle, double rotate)
        {
            // Rotation is subtracted because this handle sits on the other side of the view
            // direction. With initial 30, rotation -10 gives 80 and rotation 10 gives 40.
            var angle = (initialAngle - rotate) * 2;

            // Results of 360 or more are set to 360 when the rotation is less than the initial
            // half angle. For example, initial 170 and rotation -20 gives 380, which becomes 360.
            if (angle >= 360 && rotate < initialAngle)
            {
                angle = 360;
            }

            return angle;
        }
    }
}
