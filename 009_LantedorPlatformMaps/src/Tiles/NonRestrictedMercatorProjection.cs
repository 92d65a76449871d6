/*
 * Converts between latitude/longitude and pixel positions at a zoom level with the spherical
 * Mercator formulas, using the full tile-matrix width and height. No clipping of latitude or
 * longitude is applied in these overrides.
 */
using GMap.NET;
using GMap.NET.Projections;

namespace Lantedor.Platform.Maps.Tiles
{
	/// <summary>
	/// Custom mercator projection allowing tileset of a non square world.
	/// </summary>
	/// <remarks>
	/// As we only have one tileset to use for viewing the whole world, only maps of almost square shape can be used.
	/// More than 99% of the maps known to Lantedor are square... this hopefully clarifies the <see cref="MercatorProjection.MaxLatitude"/> and <see cref="MercatorProjection.MinLatitude"/> metrics.
	/// </remarks>
	/// <seealso cref="GMap.NET.Projections.MercatorProjection" />
	public sealed class NonRestrictedMercatorProjection : MercatorProjection
	{
		/// <summary>
		/// Shared instance, since the projection holds no per-use state.
		/// </summary>
		public static readonly NonRestrictedMercatorProjection Instance = new NonRestrictedMercatorProjection();

		public override GPoint FromLatLngToPixel(double lat, double lng, int zoom)
		{
			GPoint ret = GPoint.Empty;

			// At latitude 0 and longitude 0 both fractions are 0.5, which gives the centre pixel
			// of the matrix.
			double xFraction = (lng + 180.0) / 360.0;
			double sinLatitude = System.Math.Sin((lat * System.Math.PI) / 180.0);
			// At latitude ±90 the sine is ±1 and the logarithm becomes infinite.
			double yFraction = 0.5 - (System.Math.Log((1.0 + sinLatitude) / (1.0 - sinLatitude)) / (4.0 * System.Math.PI));
			GSize tileMatrixSizePixel = GetTileMatrixSizePixel(zoom);
			long mapSizeX = tileMatrixSizePixel.Width;
			long mapSizeY = tileMatrixSizePixel.Height;

			// Adding 0.5 before the cast rounds non-negative values to the nearest pixel.
			ret.X = (long)((xFraction * mapSizeX) + 0.5);
			ret.Y = (long)((yFraction * mapSizeY) + 0.5);

			return ret;
		}

		public override PointLatLng FromPixelToLatLng(long x, long y, int zoom)
		{
			PointLatLng ret = PointLatLng.Empty;

			GSize tileMatrixSizePixel = GetTileMatrixSizePixel(zoom);
			double mapSizeX = tileMatrixSizePixel.Width;
			double mapSizeY = tileMatrixSizePixel.Height;
			double xFraction = (x / mapSizeX) - 0.5;
			double yFraction = 0.5 - (y / mapSizeY);

			// Inverse of the conversion above. The centre pixel maps back to latitude 0 and
			// longitude 0.
			ret.Lat = 90.0 - ((360.0 * System.Math.Atan(System.Math.Exp((-yFraction * 2) * System.Math.PI))) / System.Math.PI);
			ret.Lng = 360.0 * xFraction;

			return ret;
		}
	}
}
