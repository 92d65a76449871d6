// Stand-in for the client's licence-plate management contract (the framework assembly is not here): a region drawn on
// a map, whose points a filter or a map engine reads.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;

namespace Lantedor.Platform.Interfaces.LicensePlateManagement
{
    public interface IPolygon : IEnumerable<XmlCoordinate>, ICloneable
    {
        Guid UniqueId { get; }

        /// <summary>
        /// The name the user gave the region.
        /// </summary>
        string Name { get; }
    }
}
