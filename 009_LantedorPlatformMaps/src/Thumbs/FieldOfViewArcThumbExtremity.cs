/*
 * Shared drag logic for the two end handles of a field-of-view arc. At drag start it records the
 * item's rotation center in canvas coordinates, the vector from that center to the mouse, and half
 * the current angle of view. On each delta it measures the signed angle swept from that start
 * vector and lets the subclass turn it into a new AngleOfView. SetAdornedElement must be called
 * first, or both handlers do nothing.
 */
using Lantedor.Platform.Maps.Items;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Lantedor.Platform.Maps.Thumbs
{
    //Class that represent the extremity of the arc
    public abstract class FieldOfViewArcThumbExtremity : FieldOfViewArcThumb
    {
        #region Variables

        ///Field of view owner
        protected FieldOfViewMapItem m_element;

        /// <summary>
        /// Represent the center position of the field of view
        /// </summary>
        protected Point m_centerPoint;

        /// <summary>
        /// Nearest Canvas ancestor of the item; it gives the center and the mouse position one
        /// shared coordinate space.
        /// </summary>
        protected Canvas m_canvas;

        /// <summary>
        /// Variable represent the initial vector before calculation a new angle
        /// </summary>
        protected Vector m_startVector;

        /// <summary>
        /// Represent the initial angle of the FOV
        /// </summary>
        protected double m_initialAngle;

        #endregion Variables

        /// <summary>
        /// init an instance of the FieldOfViewArcThumbExtremity and subscribe event for rotation
        /// </summary>
        protected FieldOfViewArcThumbExtremity()
        {
            // Wired in the constructor, so every subclass instance reacts to its own drags.
            DragDelta += OnThumbDragDelta;
            DragStarted += OnThumbDragStarted;

        }

        /// <summary>
        /// Set the field of view owner in order to communicate with it
        /// </summary>
        /// <param name="fieldOfViewMapItem"></param>
        public void SetAdornedElement(FieldOfViewMapItem fieldOfViewMapItem)
        {
            m_element = fieldOfViewMapItem;
        }

        /// <summary>
        /// Get the initial angle base on the field of view angle
        /// </summary>
        /// <returns></returns>
        protected double GetInitialAngle()
        {
            // Half the angle of view, rounded, with negative values wrapped into 0–360 and then
            // reduced modulo 360. For example, AOV 90 gives 45, AOV -20 gives 350, and AOV 720
            // gives 0. Without an item, the result is 0.
            double angle = 0;
            if (m_element != null)
            {
                var initialAngle = m_element.AngleOfView / 2;
                if (Math.Round(initialAngle, 0) < 0)
                {
                    angle = (360) + Math.Round(initialAngle, 0);
                }
                else
                {
                    angle = Math.Round(initialAngle, 0);
                }
            }
            return angle % 360;
        }

        private void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            if (m_element != null)
            {
                m_canvas = FindParent<Canvas>(m_element);
                if (m_canvas != null)
                {
                    // The center is the item's RenderTransformOrigin scaled by its actual size, so
                    // rotation is measured around the same point the item rotates about.
                    m_centerPoint = m_element.TranslatePoint(
                        new Point(m_element.ActualWidth * m_element.RenderTransformOrigin.X, m_element.ActualHeight * m_element.RenderTransformOrigin.Y),
                        m_canvas);
                    var mousePosition = Mouse.GetPosition(m_canvas);
                    m_startVector = Point.Subtract(mousePosition, m_centerPoint);

                    m_initialAngle = GetInitialAngle();
                }
            }
        }

        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (m_element != null && m_canvas != null)
            {
                // Editing is allowed only when blind spot detection is off or the item is fixed.
                // Otherwise the drag moves the thumb but the angle stays unchanged.
                if (!m_element.BlindSpotDetectionEnabled || m_element.IsFixed)
                {
                    var offset = Point.Subtract(Mouse.GetPosition(m_canvas), m_centerPoint);
                    // Vector.AngleBetween gives signed degrees in the range -180 to 180, measured
                    // from the drag-start vector rather than from the previous delta.
                    var parentAngle = Vector.AngleBetween(m_startVector, offset);

                    m_element.AngleOfView = GetAngleOfView(m_initialAngle, parentAngle);

                    // Forces the item to lay out again with its new angle.
                    m_element.InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Get the new angle of the attached Field of View Element
        /// </summary>
        /// <param name="initialAngle"></param>
        /// <param name="rotate"></param>
        /// <returns></returns>
        public abstract double GetAngleOfView(double initialAngle, double rotate);
    }
}
