using System;
using System.Xml.Serialization;

namespace Lantedor.Platform.Maps.Tiles
{
	/// <summary>
	/// This class represent the data related to the tiling process of a map.
	/// </summary>
	/// <remarks>
	/// Note this file is to be written when most internal tiles are generated.
	/// This file may not be written if the map has a huge number of tiles.
	/// </remarks>
	[XmlRoot("MapStatus")]
	public sealed class MapStatusXml
	{
		/// <summary>
		/// Identifier of the current map version.
		/// </summary>
		[XmlElement("Version")]
		public Guid Version { get; set; }

		/// <summary>
		/// Highest level of zoom.
		/// </summary>
		[XmlElement("LevelCompleted")]
		public int LevelCompleted { get; set; }
	}
}
