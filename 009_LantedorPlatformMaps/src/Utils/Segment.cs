/*
 * A segment between two points of a plane: whether and where it crosses another one, its length, its
 * bearing from the vertical axis, and its rotation around its first point.
 */
using System;
using System.Windows;

namespace Lantedor.Platform.Maps.Utils
{
    public class Segment
    {
        public Segment(Point start, Point end)
        {
            PointA = start;
            PointB = end;
        }

        public Point PointA { get; private set; }

        public Point PointB { get; private set; }

        public double GetLength()
        {
            return (PointB - PointA).Length;
        }

        /// <summary>
        /// Turns the segment around its first point, by an angle in degrees (clockwise on the screen).
        /// </summary>
        public void Rotate(double angle)
        {
            PointB = Lantedor.Mapping.Interface.Utils.GeoTools.GetRotatedPoint(PointB, PointA, angle);
        }

        /// <summary>
        /// True when the two segments cross or touch.
        /// </summary>
        public bool Intersects(Segment other)
        {
            Point intersection;
            return GetIntersectionPoint(other, out intersection);
        }

        /// <summary>
        /// The point where the two segments cross; false when they do not (parallel segments never cross here).
        /// </summary>
        public bool GetIntersectionPoint(Segment other, out Point intersection)
        {
            intersection = new Point();
            Vector r = PointB - PointA;
            Vector s = other.PointB - other.PointA;
            double denominator = Vector.CrossProduct(r, s);
            if (Math.Abs(denominator) < 1e-12)
            {
                return false;
            }
            Vector startToStart = other.PointA - PointA;
            double t = Vector.CrossProduct(startToStart, s) / denominator;
            double u = Vector.CrossProduct(startToStart, r) / denominator;
            if (t < 0 || t > 1 || u < 0 || u > 1)
            {
                return false;
            }
            intersection = PointA + t * r;
            return true;
        }

        /// <summary>
        /// The bearing of the segment in degrees, clockwise from the vertical axis pointing up (negative Y): 0 when the
        /// end is straight above the start, 90 when it is to the right; in [0, 360).
        /// </summary>
        public double GetRotationFromVerticalAxis()
        {
            double angle = Math.Atan2(PointB.X - PointA.X, PointA.Y - PointB.Y) * 180 / Math.PI;
            return angle < 0 ? angle + 360 : angle;
        }
    }
}
