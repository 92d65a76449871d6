// Stand-in for the directory's system configuration data (the directory server is not rebuilt here; the product keeps
// it in a Lantedor.Directory namespace, which this assembly cannot hold without hiding System.IO.Directory from the
// code of its other Lantedor namespaces): what the system knows of the updater service, which connects to the
// vendor's update server: when it last did, and the error it met.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public class UpdaterServiceData
    {
        public UpdaterServiceData(DateTime lastConnectionTime, string connectionError)
        {
            LastConnectionTime = lastConnectionTime;
            ConnectionError = connectionError;
        }

        /// <summary>
        /// When the updater service last reached the update server (UTC), DateTime.MinValue when it never did.
        /// </summary>
        public DateTime LastConnectionTime { get; }

        /// <summary>
        /// The error of its last try, empty when it succeeded.
        /// </summary>
        public string ConnectionError { get; }
    }
}
