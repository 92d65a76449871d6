// Stand-in for the SDK's search contract (the framework assembly is not here): searches the entities of some types whose
// fields match the search criteria, one page at a time, and tells when the results are in. It is the search plug-in that
// the modules load (Platform.Interfaces.Search).
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IEntitySearchProvider : Lantedor.Platform.Interfaces.Search.IEntitySearchProvider
    {
        event EventHandler<EntityQueryCompletedEventArgs> SearchCompleted;

        bool AlreadySubscribeToSearchCompleted { get; }

        ISearchFilter SearchFilter { get; }

        IFieldCollection Fields { get; }

        IQuery Query { get; }

        int Page { get; set; }

        int PageSize { get; set; }

        StringSearchMode SearchMode { get; set; }

        List<Guid> RoleTypes { get; set; }

        IList<ExternalSystemType> EntityOwnerTypes { get; set; }

        void ResetQuery();

        void ClearSearchFields();

        void AddSearchFields(List<ISearchCriteria> searchFields);

        /// <summary>
        /// Fills the query from the search fields.
        /// </summary>
        void FillQuery();

        /// <summary>
        /// Runs the query; SearchCompleted tells of its results.
        /// </summary>
        void LaunchQuery();

        void PrefetchEntities(List<Guid> entities);
    }
}
