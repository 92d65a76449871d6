// Stand-in for the SDK's search service contract (the framework assembly is not here): the workspace service that makes
// the search provider of a set of entity types.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface ISearchService
    {
        IEntitySearchProvider CreateEntitySearchProvider(EntityTypeCollection entityTypes, List<ApplicationType> applicationTypes,
            List<Guid> roleTypes, List<ExternalSystemType> entityOwnerTypes);
    }
}
