using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;

namespace Lantedor.Platform.Windows.Controls.Maps
{
    /// <summary>
    /// A region drawn on a map, as the geographic points of its edge in order.
    /// </summary>
    [Serializable]
    public class Polygon : List<XmlCoordinate>, IPolygon
    {
        [XmlAttribute]
        public Guid UniqueId { get; set; } = Guid.NewGuid();

        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// A copy of the region, with the same id, name and points.
        /// </summary>
        public object Clone()
        {
            var copy = new Polygon { UniqueId = UniqueId, Name = Name };
            copy.AddRange(this);
            return copy;
        }
    }
}
