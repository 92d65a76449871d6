// Stand-in for the platform's action helpers (the framework assembly is not here): rules of the actions sent to other
// workstations.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Common.Core.Actions
{
    public static class ActionsHelper
    {
        /// <summary>
        /// Whether the user may command the applications remotely: he holds the remote task privilege on each of them.
        /// </summary>
        public static bool HasRemoteAccess(IDatastoreProxy proxy, Guid user, IEnumerable<Guid> applications)
        {
            return applications.All(application => proxy.SecurityManager.IsPrivilegeGranted(Privilege.RemoteSecurityDeskTask.Id, user, application));
        }
    }
}
