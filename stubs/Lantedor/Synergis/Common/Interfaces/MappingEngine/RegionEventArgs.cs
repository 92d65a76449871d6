// Stand-in for the client's map engine contract (the framework assembly is not here): a region drawn, changed,
// selected or removed on the map, with its id.
using System;
using Lantedor.Platform.Interfaces.LicensePlateManagement;

namespace Lantedor.Synergis.Common.Interfaces.MappingEngine
{
    public class RegionEventArgs : EventArgs
    {
        public RegionEventArgs(Guid id, IPolygon region)
        {
            Id = id;
            Region = region;
        }

        public Guid Id { get; }

        public IPolygon Region { get; }
    }
}
