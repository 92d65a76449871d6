/*
 * Converts between RGB components in 0–255 and HSV, where hue is in degrees from 0 to 360 and
 * saturation and value range from 0 to 1. It also builds a list of fully saturated, full-value
 * colors stepping around the hue circle, using the HSV-to-RGB conversion.
 */
namespace Lantedor.Platform.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media;

    internal struct HsvColor
    {
        public double H;
        public double S;
        public double V;

        /// <param name="h">[0.0, 360.0]</param>
        /// <param name="s">[0.0,   1.0]</param>
        /// <param name="v">[0.0,   1.0]</param>
        public HsvColor(double h, double s, double v)
        {
            this.H = h;
            this.S = s;
            this.V = v;
        }
    }

    internal static class ColorUtilities
    {
        /// <param name="r">[0, 255]</param>
        /// <param name="b">[0, 255]</param>
        /// <param name="g">[0, 255]</param>
        public static HsvColor ConvertRgbToHsv(int r, int b, int g)
        {
            double delta;

            double min = Math.Min(Math.Min(r, g), b);
            double max = Math.Max(Math.Max(r, g), b);

            delta = max - min;

            double s;

            // Black has max 0, so saturation is set to 0 rather than dividing by zero.
            if (max == 0)
            {
                s = 0;
            }
            else
            {
                s = delta / max;
            }

            double h = 0.0;

            // Grays have saturation 0 and keep hue 0.
            if (s != 0.0)
            {
                if (r == max)
                {
                    // delta is a double, so the integer difference is divided in floating point.
                    // Example: r 255, g 128, b 0 gives 128/255 ≈ 0.502, times 60 ≈ 30.1°.
                    h = (g - b) / delta;
                }
                else if (g == max)
                {
                    h = 2 + (b - r) / delta;
                }
                else if (b == max)
                {
                    h = 4 + (r - g) / delta;
                }

                h = h * 60;
                // A red maximum with b greater than g gives a negative hue, which is wrapped into
                // the range 0–360.
                if (h < 0)
                {
                    h += 360;
                }
            }

            var hsv = new HsvColor
            {
                H = h,
                S = s,
                V = max / 255.0
            };

            return hsv;
        }

        /// <param name="h">[0, 360]</param>
        /// <param name="s">[0, 1]</param>
        /// <param name="v">[0, 1]</param>
        public static Color ConvertHsvToRgb(double h, double s, double v)
        {
            double r, g, b;

            // With zero saturation the hue is ignored and all three channels equal v.
            if (s == 0)
            {
                r = v;
                g = v;
                b = v;
            }
            else
            {
                // A hue of exactly 360 is treated as 0, so it falls into the same sector as red.
                if (h == 360)
                {
                    h = 0;
                }
                else
                {
                    h = h / 60;
                }

                // i is the 60° sector and f the position inside it. Example: h 90 gives 1.5, so i
                // is 1 and f is 0.5; with s and v at 1, q is 0.5, which gives r 0.5, g 1, b 0.
                int i = (int)Math.Truncate(h);
                double f = h - i;

                double p = v * (1.0 - s);
                double q = v * (1.0 - (s * f));
                double t = v * (1.0 - (s * (1.0 - f)));

                switch (i)
                {
                    case 0:
                        r = v;
                        g = t;
                        b = p;
                        break;

                    case 1:
                        r = q;
                        g = v;
                        b = p;
                        break;

                    case 2:
                        r = p;
                        g = v;
                        b = t;
                        break;

                    case 3:
                        r = p;
                        g = q;
                        b = v;
                        break;

                    case 4:
                        r = t;
                        g = p;
                        b = v;
                        break;

                    default:
                        r = v;
                        g = p;
                        b = q;
                        break;
                }
            }

            // The casts truncate: 1.0 becomes 255 and 0.5 becomes 127.
            return Color.FromArgb(255, (byte)(r * 255.0), (byte)(g * 255.0), (byte)(b * 255.0));
        }

        public static List<Color> GenerateHsvSpectrum()
        {
            List<Color> spectrum = new List<Color>(8);

            // Hues 0, 12, …, 336 make 29 colors, and red is appended again to close the loop, for
            // 30 in all; the list grows beyond its initial capacity.
            for (int i = 0; i < 29; i++)
            {
                spectrum.Add(ColorUtilities.ConvertHsvToRgb(i * 12, 1.0, 1.0));
            }

            spectrum.Add(ColorUtilities.ConvertHsvToRgb(0.0, 1.0, 1.0));

            return spectrum;
        }
    }
}
