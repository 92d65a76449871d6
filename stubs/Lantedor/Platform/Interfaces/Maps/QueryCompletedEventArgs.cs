// Stand-in for the map platform's contract (not available here): the map objects a provider found for a query.
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.Maps
{
    public class QueryCompletedEventArgs : EventArgs
    {
        public QueryCompletedEventArgs(MapObjectBuilderContext context, IList<IMapObject> items)
        {
            Context = context;
            Items = items;
        }

        public MapObjectBuilderContext Context { get; }

        public IList<IMapObject> Items { get; }
    }
}
