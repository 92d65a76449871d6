/*
 * Converts a map view area to bytes and back for remoting: the two corner coordinates are written
 * as four lines of UTF-8 text and parsed back from them.
 */
using System;
using System.Text;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Synergis.Windows.Data.Remoting;

namespace Lantedor.Platform.Windows.Data.RemoteConverters
{
	public sealed class ViewAreaRemoteValueConverter : IRemoteValueConverter
		{
		public byte[] Convert(object value)
			{
			byte[] valueBytes = null;

			if (value is LatLngRectangle)
				{
				LatLngRectangle viewArea = (LatLngRectangle)value;

				StringBuilder strBuilder = new StringBuilder();
				// Order is top-left latitude, top-left longitude, bottom-right latitude,
				// bottom-right longitude, which ConvertBack reads in the same order; both
				// directions format numbers with the current culture.
				strBuilder.AppendLine(viewArea.TopLeft.Latitude.ToString());
				strBuilder.AppendLine(viewArea.TopLeft.Longitude.ToString());
				strBuilder.AppendLine(viewArea.BottomRight.Latitude.ToString());
				// No trailing newline, so splitting yields exactly four fields.
				strBuilder.Append(viewArea.BottomRight.Longitude.ToString());

				valueBytes = Encoding.UTF8.GetBytes(strBuilder.ToString());
				}

			return valueBytes;
			}

		public object ConvertBack(byte[] data)
			{
			LatLngRectangle result = new LatLngRectangle();

			if (data != null)
				{
				string gpsString = Encoding.UTF8.GetString(data);
				try
					{
					string[] fields = gpsString.Replace("\r", "").Split('\n');

					// Any other field count, or a parse error swallowed below, returns a default
					// LatLngRectangle.
					if (fields.Length == 4)
						{
						result.TopLeft = new Coordinate(double.Parse(fields[0]), double.Parse(fields[1]));
						result.BottomRight = new Coordinate(double.Parse(fields[2]), double.Parse(fields[3]));
						}
					}
				catch (Exception)
					{
					}
				}

			return result;
			}

		public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
			{
			}
		}
}
