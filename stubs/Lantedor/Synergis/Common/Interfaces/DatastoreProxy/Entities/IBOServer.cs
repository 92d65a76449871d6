// Stand-in for the directory client's entity contract (the framework assembly is not here): a server of the system,
// its drives, its default database server and the ports its roles already use.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOServer : IBOEntity
    {
        /// <summary>
        /// The database server and instance that new roles on this server use, such as (local)\SQLEXPRESS.
        /// </summary>
        string DefaultDatabaseServer { get; }

        /// <summary>
        /// The version of the product that runs on the server.
        /// </summary>
        Version ExactVersion { get; }

        /// <summary>
        /// Asks the server for its drives; <see cref="EndGetDrives"/> gives them.
        /// </summary>
        IAsyncResult BeginGetDrives(AsyncCallback callback, object state);

        IEnumerable<DriveItemInfo> EndGetDrives(IAsyncResult asyncResult);

        /// <summary>
        /// Asks the server for the database servers it can see (only its own instances when expandLocalOnly is set);
        /// <see cref="EndGetDatabaseServers"/> gives their names.
        /// </summary>
        IAsyncResult BeginGetDatabaseServers(bool expandLocalOnly, AsyncCallback callback, object state);

        IEnumerable<string> EndGetDatabaseServers(IAsyncResult asyncResult);

        /// <summary>
        /// Asks the server for the databases of a database server; <see cref="EndGetDatabases"/> gives their names.
        /// </summary>
        IAsyncResult BeginGetDatabases(string databaseServer, string user, string password, Lantedor.Data.DatabaseTypes databaseType, AsyncCallback callback, object state);

        IEnumerable<string> EndGetDatabases(IAsyncResult asyncResult);

        /// <summary>
        /// Every port that the roles and agents on this server are configured to use.
        /// </summary>
        List<ushort> GetListOfConfiguredPorts();

        /// <summary>
        /// The service that answers about the server's file system and mail settings.
        /// </summary>
        IServerInformationService GetServerInformationService();

        /// <summary>
        /// The thumbprint of the certificate the server presents.
        /// </summary>
        string ServerCertificate { get; }

        /// <summary>
        /// Whether the server runs in backward compatibility mode (an older version than the directory's).
        /// </summary>
        bool IsInBackwardCompatibilityMode { get; }

        /// <summary>
        /// The entities (roles, agents) that are configured to run on the server.
        /// </summary>
        List<Guid> GetServerReferences();
    }
}
