// Stand-in for the directory server's client API (not available here): where a role keeps its database.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IDatabaseConfiguration : IEquatable<IDatabaseConfiguration>
    {
        /// <summary>
        /// The database server and instance, such as (local)\SQLEXPRESS.
        /// </summary>
        string DatabaseInstance { get; }

        string DatabaseName { get; }
    }
}
