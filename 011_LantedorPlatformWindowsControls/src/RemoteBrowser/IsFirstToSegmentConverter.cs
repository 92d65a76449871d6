/*
 * Builds the outline of a breadcrumb-style segment from three bound values: a flag for whether the
 * segment is first, its width and its height. The first segment gets an arrow tip on its right
 * edge, and every other segment gets a plain rectangle. The result is a set of line segments,
 * apparently for a path figure. The conversion is one-way only.
 */
namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    using Lantedor.Platform.Windows.Controls;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    public sealed class IsFirstToSegmentConverter : IMultiValueConverter
    {
        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            PathSegmentCollection segments = null;
            // If there are not exactly three values, or they are not a bool and two doubles, the
            // result is null.
            if ((values.Length == 3) && (values[0] is bool) && ((values[1] is double) && (values[2] is double)))
            {
                bool first = (bool) values[0];
                double width = (double) values[1];
                double height = (double) values[2];
                if (first)
                {
                    // With width 100 and height 20, the points are (92,0), (100,10), (92,20),
                    // (0,20) and (0,0). This makes an 8-unit tip centred on the right edge.
                    segments = new PathSegmentCollection { 
                        new LineSegment(new Point(width - 8.0, 0.0), true), new LineSegment(new Point(width, ((double) height) / 2.0), true), new LineSegment(new Point(width - 8.0, (double) height), true), new LineSegment(new Point(0.0, (double) height), true), new LineSegment(new Point(0.0, 0.0), true)
                     };
                }
                else
                {
                    // With width 100 and height 20, the points are (100,0), (100,20), (0,20) and
                    // (0,0), which is a plain rectangle.
                    segments = new PathSegmentCollection { 
                        new LineSegment(new Point(width, 0.0), true), new LineSegment(new Point(width, (double) height), true), new LineSegment(new Point(0.0, (double) height), true), new LineSegment(new Point(0.0, 0.0), true)
                     };
                }
            }
            return segments;
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
