// Stand-in for the directory client's entities (the framework assembly is not here): a stream of a camera.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOStream : IBOEntity
    {
        /// <summary>
        /// The camera the stream belongs to.
        /// </summary>
        Guid Camera { get; }
    }
}
