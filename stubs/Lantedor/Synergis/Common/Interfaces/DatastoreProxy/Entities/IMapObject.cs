// Stand-in for the directory client's contract (the framework assembly is not here): an object placed on a map, as
// the directory stores it.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IMapObject
    {
        Guid Guid { get; }

        Guid? Link { get; set; }

        Guid? Map { get; }

        Guid Type { get; }

        Guid LayerId { get; }

        double Latitude { get; set; }

        double Longitude { get; set; }

        double RelativeHeight { get; set; }

        double RelativeWidth { get; set; }

        double Rotation { get; set; }

        int ZIndex { get; set; }

        string Data { get; set; }

        Guid? File { get; set; }
    }
}
