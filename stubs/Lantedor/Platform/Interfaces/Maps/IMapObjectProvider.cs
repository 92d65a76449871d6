// Stand-in for the map platform's contract (not available here): a supplier of map objects, asked by the map object
// builder service for the objects of a map and telling it when they change.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapObjectProvider
    {
        Guid UniqueId { get; }

        /// <summary>
        /// True for a provider asked for every map, false for one asked only when named in the query.
        /// </summary>
        bool IsGlobal { get; }

        /// <summary>
        /// Providers with a higher priority are asked first.
        /// </summary>
        int Priority { get; }

        IList<IMapObject> Query(MapObjectBuilderContext context);

        /// <summary>
        /// The map objects that show the fields of an event on a map, or null.
        /// </summary>
        IList<IMapObject> Build(Guid mapId, FieldsCollection fields);

        void Invalidate(IList<MapUpdate> updates);

        event EventHandler<QueryCompletedEventArgs> QueryCompleted;

        event EventHandler<InvalidatedEventArgs> Invalidated;
    }
}
