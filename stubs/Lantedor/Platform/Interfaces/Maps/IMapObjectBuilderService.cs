// Stand-in for the map platform's contract (not available here): the workspace service that gathers the map objects
// of a map from the map object providers, in the background, and tells when providers change them.
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapObjectBuilderService
    {
        /// <summary>
        /// Starts gathering the map objects of the context's map; the callback receives the result to hand to EndQuery.
        /// </summary>
        IAsyncResult BeginQuery(MapObjectBuilderContext context, AsyncCallback callback, object state);

        IList<IMapObject> EndQuery(IAsyncResult asyncResult);

        event EventHandler<InvalidatedEventArgs> Invalidated;
    }
}
