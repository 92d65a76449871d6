/*
 * Type ids of the map objects, as their MapObject attributes declare them; a view reports the type
 * id of the map object it shows.
 */
using System;

namespace Lantedor.Platform.Maps.Common
{
    /// <summary>
    /// Guid cannot be a const, so these are static readonly fields read at run time; they cannot
    /// serve as switch case labels or attribute arguments, and code compares them with == or
    /// Equals.
    /// </summary>
    public static class EntityTypeId
    {
        /// <summary>
        /// MapObjectAttribute takes its type id as a string and parses it with new Guid, so the
        /// string on a map object class must give the same value as its field here; parsing ignores
        /// letter case.
        /// </summary>
        public static readonly Guid Area = new Guid("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A0B");
        public static readonly Guid Alarm = new Guid("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A01");
        public static readonly Guid Camera = new Guid("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A0C");
        public static readonly Guid Cluster = new Guid("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A02");
        public static readonly Guid CustomEntity = new Guid("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A03");
        public static readonly Guid Device = new Guid("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A04");
        public static readonly Guid Image = new Guid("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A09");
        public static readonly Guid Macro = new Guid("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A05");
        public static readonly Guid Map = new Guid("B23BD887-1EFF-41AA-8152-9EF204A365C5");
        public static readonly Guid Polygon = new Guid("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A0A");
        public static readonly Guid ParkingZone = new Guid("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A06");
        public static readonly Guid Text = new Guid("DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE118");
        public static readonly Guid TileLayout = new Guid("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A07");
        /// <summary>
        /// All fourteen values differ, so a reported type id matches at most one field.
        /// </summary>
        public static readonly Guid TilePlugin = new Guid("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A08");
    }
}
