// Stand-in for the framework's general helpers (the framework assembly is not here): times and spans as log text, segment clipping.
using System;
using System.Globalization;

namespace Lantedor
{
    public static class Utilities
    {
        /// <summary>
        /// The character a key types (digits, letters in lower case, signs of the numeric pad and their twins), or an
        /// empty string for a key that types none.
        /// </summary>
        public static string ConvertKeyToString(System.Windows.Input.Key key)
        {
            switch (key)
            {
                case System.Windows.Input.Key.Add:
                case System.Windows.Input.Key.OemPlus: return "+";
                case System.Windows.Input.Key.Subtract:
                case System.Windows.Input.Key.OemMinus: return "-";
                case System.Windows.Input.Key.Multiply: return "*";
                case System.Windows.Input.Key.Divide: return "/";
                case System.Windows.Input.Key.Decimal:
                case System.Windows.Input.Key.OemPeriod: return ".";
                case System.Windows.Input.Key.OemComma: return ",";
                case System.Windows.Input.Key.Space: return " ";
            }
            if (key >= System.Windows.Input.Key.D0 && key <= System.Windows.Input.Key.D9)
            {
                return ((char)('0' + (key - System.Windows.Input.Key.D0))).ToString();
            }
            if (key >= System.Windows.Input.Key.NumPad0 && key <= System.Windows.Input.Key.NumPad9)
            {
                return ((char)('0' + (key - System.Windows.Input.Key.NumPad0))).ToString();
            }
            if (key >= System.Windows.Input.Key.A && key <= System.Windows.Input.Key.Z)
            {
                return ((char)('a' + (key - System.Windows.Input.Key.A))).ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// The time as "yyyy-MM-dd HH:mm:ss.fff"; detailed writes all seven fraction digits.
        /// </summary>
        public static string ToLogTime(DateTime time, bool detailed = false)
        {
            return time.ToString(detailed ? "yyyy-MM-dd HH:mm:ss.fffffff" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        public static string ToLogTime(this DateTime? time, bool detailed = false)
        {
            return time.HasValue ? ToLogTime(time.Value, detailed) : "<null>";
        }

        public static string ToLogSpan(TimeSpan span)
        {
            return span.ToString("c", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when the segment from (x1, y1) to (x2, y2) touches the rectangle whose opposite corners are
        /// (left, top) and (right, bottom), whichever corner holds the larger values (clipping of the segment to the
        /// rectangle).
        /// </summary>
        public static bool SegmentIntersectRectangle(double x1, double y1, double x2, double y2, double left, double top, double right, double bottom)
        {
            double minX = Math.Min(left, right), maxX = Math.Max(left, right);
            double minY = Math.Min(top, bottom), maxY = Math.Max(top, bottom);
            double t0 = 0, t1 = 1;
            double dx = x2 - x1, dy = y2 - y1;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { x1 - minX, maxX - x1, y1 - minY, maxY - y1 };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0)
                {
                    if (q[i] < 0)
                    {
                        return false;
                    }
                }
                else
                {
                    double t = q[i] / p[i];
                    if (p[i] < 0)
                    {
                        t0 = Math.Max(t0, t);
                    }
                    else
                    {
                        t1 = Math.Min(t1, t);
                    }
                    if (t0 > t1)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The text without its accents (é becomes e), for comparisons that ignore them.
        /// </summary>
        public static string RemoveDiacritics(string text)
        {
            return Lantedor.Utils.Utilities.RemoveDiacritics(text);
        }
    }
}
