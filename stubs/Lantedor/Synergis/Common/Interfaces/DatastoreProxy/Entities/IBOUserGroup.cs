// Stand-in for the directory client's entity contract (the framework assembly is not here): a user group.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOUserGroup : IBOPrivilegedEntity
    {

        /// <summary>
        /// The email address of the recipient (empty when it has none).
        /// </summary>
        string EmailAddress { get; }
    }
}
