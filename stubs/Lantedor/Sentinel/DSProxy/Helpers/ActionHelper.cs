// Stand-in for the directory client's action helpers (the framework assembly is not here): describes an action by its
// name and the names of its recipients.
using System;
using System.Linq;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.Sentinel.DSProxy.Helpers
{
    public static class ActionHelper
    {
        public static string GetActionDescription(IDatastoreProxy proxy, RoutableAction action)
        {
            string recipients = string.Join(", ", action.AllRecipients
                .Select(guid => proxy.EntityManager.GetEntity<IBOEntity>(guid))
                .Where(entity => entity != null)
                .Select(entity => entity.Name));
            string name = TLanguage.GetString(action.ActionName);
            return recipients.Length == 0 ? name : name + " (" + recipients + ")";
        }
    }
}
