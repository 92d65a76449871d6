// Stand-in for the map engine SDK's geometry helpers (not available here): distances on the earth, positions on the Mercator
// plane (the engine's logical square), and rotation of points on the screen.
using System;
using System.Windows;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;

namespace Lantedor.Mapping.Interface.Utils
{
    public static class GeoTools
    {
        /// <summary>
        /// Mean radius of the earth, in meters.
        /// </summary>
        public const double EarthRadius = 6371008.8;

        /// <summary>
        /// Great-circle distance between two positions, in meters (haversine formula).
        /// </summary>
        public static double GetDistanceInMeters(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double dLatitude = ToRadians(latitude2 - latitude1);
            double dLongitude = ToRadians(longitude2 - longitude1);
            double a = Math.Sin(dLatitude / 2) * Math.Sin(dLatitude / 2) +
                       Math.Cos(ToRadians(latitude1)) * Math.Cos(ToRadians(latitude2)) * Math.Sin(dLongitude / 2) * Math.Sin(dLongitude / 2);
            return 2 * EarthRadius * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// Whether two positions of a map that is not on the earth are at most maxDistance meters apart, the engine
        /// giving the map's scale in meters per unit.
        /// </summary>
        public static bool IsCoordinateInRange(Coordinate first, Coordinate second, double maxDistance, IMapEngine mapEngine)
        {
            double dx = first.Longitude - second.Longitude;
            double dy = first.Latitude - second.Latitude;
            return Math.Sqrt(dx * dx + dy * dy) * mapEngine.GetScale() <= maxDistance;
        }

        /// <summary>
        /// A position on the spherical Mercator plane: X from 0 to 1 eastwards from the antimeridian, Y the Mercator
        /// height, growing northwards (about -0.5 to 0.5 between the latitudes -85 and 85).
        /// </summary>
        public static Point GeographicToLogical(double latitude, double longitude)
        {
            double sinLatitude = Math.Sin(ToRadians(latitude));
            return new Point((longitude + 180) / 360, Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI));
        }

        /// <summary>
        /// The point turned by angle degrees (clockwise on the screen) around the pivot.
        /// </summary>
        public static Point GetRotatedPoint(Point point, Point pivot, double angle)
        {
            double radians = ToRadians(angle);
            double cos = Math.Cos(radians);
            double sin = Math.Sin(radians);
            double x = point.X - pivot.X;
            double y = point.Y - pivot.Y;
            return new Point(pivot.X + x * cos - y * sin, pivot.Y + x * sin + y * cos);
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
