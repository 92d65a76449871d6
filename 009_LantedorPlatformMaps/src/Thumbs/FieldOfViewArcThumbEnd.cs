/*
 * Left end handle of a field-of-view arc: it takes its look from a named template part and turns a
 * drag rotation into a new full angle of view by widening or narrowing the arc symmetrically.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Lantedor.Platform.Maps.Thumbs
{
    /// <summary>
    /// Represent the left end arc point of the Field of View arc thumb
    /// </summary>
    public class FieldOfViewArcThumbEnd : FieldOfViewArcThumbExtremity
    {
        static FieldOfViewArcThumbEnd()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FieldOfViewArcThumbEnd), new FrameworkPropertyMetadata(typeof(FieldOfViewArcThumbEnd)));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template contains the named part, that part's style is copied onto this
            // thumb; otherwise the current style is kept.
            var element = Template.FindName("PART_AnchorPointThumbEnd", this) as Lantedor.Windows.Controls.SurfaceEditor.Thumbs.AnchorPointThumb;

            if (element != null)
            {
                this.Style = element.Style;
            }
        }

        /// <summary>
        /// Representation of the angle of the left end arc point of the Field of View arc thumb
        /// </summary>
        /// <param name="initialAngle"></param>
        /// <param name="rotate"></param>
        /// <returns></returns>
        public override double GetAngleOfView(double initialAngle, double rotate)
        {
            // The arc is symmetric around the view direction, so the half angle plus the rotation
            // is doubled. For example, with an initial 30 and a rotation of 10, the result is 80.
            var angle = (initialAngle + rotate) * 2;

            // When the sum reaches zero or below while the rotation is less than the initial half
            // angle, the result is set to 360. For example, initial 30 and rotation -40 gives -20,
            // which becomes 360.
            if (angle <= 0 && rotate < initialAngle)
            {
                angle = 360;
            }

            return angle;
        }
    }
}
