// Stand-in for the client's map engine contract (the framework assembly is not here): the map of a monitor, shared by
// its pages, on which regions are drawn, selected and removed.
using System;
using System.Collections.Generic;
using Lantedor.Geometry;
using Lantedor.Platform.Interfaces.LicensePlateManagement;

namespace Lantedor.Synergis.Common.Interfaces.MappingEngine
{
    public interface IMappingEngine : Lantedor.Epsilon.Common.Interfaces.SharedComponents.ISharedComponent
    {
        /// <summary>
        /// True once the engine's map control is created.
        /// </summary>
        bool IsCreated { get; }

        bool IsMapLoaded { get; }

        /// <summary>
        /// True while the user draws or edits regions on the map.
        /// </summary>
        bool IsEditing { get; set; }

        /// <summary>
        /// Among the engines of a monitor, the one with the highest priority is used.
        /// </summary>
        int Priority { get; }

        event EventHandler<EventArgs> MapLoaded;

        event EventHandler<RegionEventArgs> RegionAdded;

        event EventHandler<RegionEventArgs> RegionRemoved;

        event EventHandler<RegionEventArgs> RegionSelected;

        void AddRegion(Guid regionGuid, IPolygon polygon);

        void ClearSelectedRegions();

        void HideRegions();

        void OptimizeMap();

        void OptimizeMap(List<Coordinate> coordinates);

        void RemoveRegion(Guid regionGuid);

        void SelectRegion(Guid regionGuid);

        void ShowRegions();
    }
}
