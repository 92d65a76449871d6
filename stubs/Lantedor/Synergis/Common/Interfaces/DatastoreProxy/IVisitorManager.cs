// Stand-in for the directory client's visitor manager (the framework assembly is not here): the visitors that are not
// entities of the directory, found by their guid.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface IVisitorManager
    {
        /// <summary>
        /// Returns the visitor whose guid is <paramref name="visitorGuid"/>, or null.
        /// </summary>
        IVisitorInfo GetVisitor(Guid visitorGuid);
    }
}
