using System;
using System.Collections.Generic;
using System.Linq;

using Lantedor.Sentinel.Common.DataSet.EntityQuery;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents an Entity Browser view that shows its items a flat view.
    /// </summary>
    public class EntityBrowserUnassignedCredentialView : EntityBrowserVirtualView
    {
        /// <summary>
        /// Creates a page query for the Entity Browser.
        /// </summary>
        /// <returns><see cref="EntityPageQuery"/> representing the query sent to the server, restricted by the query's <see cref="EntityPageQuery.Top">pagesize</see>.</returns>
        protected override EntityPageQuery CreatePageQuery()
        {
            var query = new CredentialPageQuery
            {
                Assigned = false,
                ValidFlag = Synergis.Common.Enumerations.ValidFlags.Normal | Synergis.Common.Enumerations.ValidFlags.FriendlyName
            };

            query.State.StateMustBeOff((long)Synergis.Common.Enumerations.States.Deleted);

            var excludeGlobalsOnly = false;

            var excludedEntities = ExcludedEntities == null ? new List<Guid>() : ExcludedEntities.ToList();
            var defaultSystemGuids = new List<Guid>();

            // Optimisation: only consider the default entities if there are too many excluded entities
            if (excludedEntities.Count > 1000)
            {
                foreach (var item in excludedEntities)
                {
                    if (Synergis.Common.Guids.IsDefaultSystemGuid(item))
                    {
                        defaultSystemGuids.Add(item);
                    }
                }

                // Optimisation: if what we excludes is only the DSE and default entities, just exclude those
                if ((excludedEntities.Count - defaultSystemGuids.Count) > 1000)
                {
                    excludeGlobalsOnly = true;
                }
            }

            query.ExcludedGuids = excludeGlobalsOnly ? defaultSystemGuids : excludedEntities;

            ApplyQueryStates(query);

            return query;
        }
    }
}
