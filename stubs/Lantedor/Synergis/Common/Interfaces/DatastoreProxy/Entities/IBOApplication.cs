// Stand-in for the directory client's application entity (the framework assembly is not here): a connected client program.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOApplication : IBOEntity
    {
        /// <summary>
        /// Whether the application is connected (running).
        /// </summary>
        bool Running { get; }

        /// <summary>
        /// The user logged on the application.
        /// </summary>
        Guid LoggedUser { get; }
    }
}
