/*
 * Middle handle of a field-of-view arc: dragging it rotates the whole view direction around the
 * item's center and sets the adorner's length from the mouse distance. Drag start records the
 * center, the start vector and the adorner's current angle. Each delta adds the wrapped, swept
 * angle to that starting angle and passes it to the adorner. SetFieldOfViewAdorner must be called
 * first, or both handlers do nothing.
 */
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Items;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Lantedor.Platform.Maps.Thumbs
{
    /// <summary>
    /// Thumb responsible of the simulation and editing of the middle arc point rotation for the view
    /// is not really draggable, but allow us to check mouse move to apply calculations
    /// </summary>
    public class FieldOfViewArcThumbMiddle : FieldOfViewArcThumb
    {
        #region Variables

        /// <summary>
        /// Represents the adorner that is using this thumb
        /// </summary>
        private FieldOfViewAdorner m_adorner;

        /// <summary>
        /// Represents the canvas that is linked to this thumb
        /// </summary>
        private Canvas m_canvas;

        /// <summary>
        /// Represents the initial vector before calculation a new angle
        /// </summary>
        private Vector m_startVector;


        /// <summary>
        /// Represents the center position of the field of view
        /// </summary>
        private Point m_centerPoint;

        /// <summary>
        /// Represents the adorned element
        /// </summary>
        private FieldOfViewMapItem m_element;

        /// <summary>
        /// Represents the initial angle of the FOV
        /// </summary>
        private double m_initialAngle;

        #endregion Variables

        /// <summary>
        /// Instantiate a FieldOfViewArcThumbMiddle and subscribe to event
        /// </summary>
        public FieldOfViewArcThumbMiddle()
        {
            // Instance handlers; the static constructor below only registers the default style
            // key.
            DragDelta += OnThumbDragDelta;
            DragStarted += OnThumbDragStarted;
        }

        static FieldOfViewArcThumbMiddle()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FieldOfViewArcThumbMiddle), new FrameworkPropertyMetadata(typeof(FieldOfViewArcThumbMiddle)));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has the named part, its style replaces this thumb's style.
            var element = Template.FindName("PART_AnchorPointThumbMiddle", this) as Lantedor.Windows.Controls.SurfaceEditor.Thumbs.AnchorPointThumb;
            if (element != null)
            {
                this.Style = element.Style;
            }
        }

        /// <summary>
        /// Rotates the field of view while the middle point is dragged; negative angles are brought back into 0-360
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (m_element != null && m_canvas != null)
            {
                // Signed angle from the drag-start vector, rounded and wrapped into 0–360. In
                // screen coordinates, where y grows downward, a start vector (1,0) and an offset
                // (0,-1) give -90, which becomes 270.
                var offset = Point.Subtract(Mouse.GetPosition(m_canvas), m_centerPoint);
                var parentAngle = Vector.AngleBetween(m_startVector, offset);

                double angle = 0;
                if (Math.Round(parentAngle, 0) < 0)
                {
                    angle = 360 + Math.Round(parentAngle, 0);
                }
                else
                {
                    angle = Math.Round(parentAngle, 0);
                }
                // The length follows the mouse distance from the center even when rotation is
                // blocked below.
                m_adorner.SetLength(offset.Length);

                if (!m_element.BlindSpotDetectionEnabled || m_element.IsFixed)
                {
                    // Rotation applies only when blind spot detection is off or the item is fixed.
                    // The starting angle plus the swept angle is reduced modulo 360, so 300 plus
                    // 90 gives 30.
                    m_adorner.ApplyNewOffset((m_initialAngle + angle) % 360);
                }

                // Only the adorner is remeasured, since it draws the rotated arc.
                m_adorner.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Listen to the drag of the middle point and replace the attached element
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            if (m_element != null)
            {
                m_canvas = FindParent<Canvas>(m_element);
                if (m_canvas != null)
                {
                    m_centerPoint = m_element.TranslatePoint(
                        new Point(m_element.ActualWidth * m_element.RenderTransformOrigin.X, m_element.ActualHeight * m_element.RenderTransformOrigin.Y),
                        m_canvas);
                    var mousePosition = Mouse.GetPosition(m_canvas);
                    m_startVector = Point.Subtract(mousePosition, m_centerPoint);

                    // Taken from the adorner when the drag starts, so each delta rotates relative
                    // to the direction at drag start, not cumulatively.
                    m_initialAngle = m_adorner.Angle;
                }
            }
        }

        /// <summary>
        /// define the adorner that is holding the thumb in order to communicate
        /// </summary>
        /// <param name="fov"></param>
        /// <param name="fieldOfViewMapItem"></param>
        public void SetFieldOfViewAdorner(FieldOfViewAdorner fov, FieldOfViewMapItem fieldOfViewMapItem)
        {
            // Both references are required; if the item is null, drags are ignored. The adorner is
            // used without a null check once a drag reaches a Canvas.
            m_element = fieldOfViewMapItem;
            m_adorner = fov;
        }
    }
}
