// Stand-in for the LPR contracts (not available here): where a plate was read: its coordinates (X the longitude, Y the
// latitude) and address.
namespace Lantedor.Synergis.Common.Interfaces.AutoVu
{
    public class Location
    {
        public Location(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public int CivicNumber { get; set; }

        public string StreetName { get; set; }

        /// <summary>
        /// The street of a stored address: the units record "street|from street|to street"; the street is the first part.
        /// </summary>
        public static string ExtractAddress(string street)
        {
            if (string.IsNullOrEmpty(street))
            {
                return string.Empty;
            }
            int separator = street.IndexOf('|');
            return (separator < 0 ? street : street.Substring(0, separator)).Trim();
        }
    }
}
