/*
 * Common base for the field-of-view handles: it provides a visual-tree search for the nearest
 * ancestor of a type, takes its style from a named template part, and tracks mouse-down state. On
 * mouse up it clears the stored previous drag deltas.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Platform.Maps.Common;
using Lantedor.Windows.Controls.SurfaceEditor.Thumbs;

namespace Lantedor.Platform.Maps.Thumbs
{
    /// <summary>
    /// FieldOfViewArcThumb represents the common point for all the anchors of the field of view
    /// </summary>
    public abstract class FieldOfViewArcThumb : AnchorPointThumb
    {
        static FieldOfViewArcThumb()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FieldOfViewArcThumb), new FrameworkPropertyMetadata(typeof(FieldOfViewArcThumb)));
        }

        /// <summary>
        /// Find the parent and verify if it is the desire type, if it is not, try to iterate with the next parent
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="child"></param>
        /// <returns></returns>
        public static T FindParent<T>(DependencyObject child) where T : class
        {
            // The search starts at the child's parent, so the child itself is never returned. It
            // walks up recursively and returns null when the root is reached without a match.
            var parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
            {
                return default(T);
            }

            var result = parentObject as T;
            if (result != null)
            {
                return result;
            }
            else
            {
                return FindParent<T>(parentObject);
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has the named part, its style replaces this thumb's style.
            var element = Template.FindName("PART_AnchorPointThumb", this) as Lantedor.Windows.Controls.SurfaceEditor.Thumbs.AnchorPointThumb;
            if (element != null)
            {
                Style = element.Style;
            }
        }

        public bool IsMouseDown { get; set; }

        public double PreviousHorizontalDeltaChange { get; set; }

        public double PreviousVerticalDeltaChange { get; set; }

        /// <summary>
        /// get or set if the arc thumb is the one located on the left or the right
        /// </summary>
        public ArcPointLocation ThumbLocation { get; set; }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // The preview (tunnelling) event marks the press before the Thumb's bubbling handlers
            // see it.
            IsMouseDown = true;
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            IsMouseDown = false;
            // The previous horizontal and vertical deltas are reset on release, so values from one
            // drag never carry into the next.
            PreviousHorizontalDeltaChange = 0;
            PreviousVerticalDeltaChange = 0;
        }

    }
}
