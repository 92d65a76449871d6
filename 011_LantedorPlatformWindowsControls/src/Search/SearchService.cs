using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Search.Providers;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Search;

namespace Lantedor.Platform.Windows.Controls.Search
{
    /// <summary>
    /// The workspace service that makes the search provider of a search: a new provider of the type of the search
    /// plug-in whose EntitySearchProvider attribute names every entity type searched (the modules' loader adds the
    /// plug-ins to the workspace's services), else the default provider, initialized with the workspace.
    /// </summary>
    public sealed class SearchService : ISearchService
    {
        private readonly IWorkspace m_workspace;

        public SearchService(IWorkspace workspace)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }
            m_workspace = workspace;
        }

        public IEntitySearchProvider CreateEntitySearchProvider(EntityTypeCollection entityTypes, List<ApplicationType> applicationTypes,
            List<Guid> roleTypes, List<ExternalSystemType> entityOwnerTypes)
        {
            Type providerType = m_workspace.Services.GetAll<Lantedor.Platform.Interfaces.Search.IEntitySearchProvider>()
                .Select(plugin => plugin.GetType())
                .FirstOrDefault(type => typeof(SearchProviderBase).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null
                    && type.GetCustomAttributes(typeof(EntitySearchProviderAttribute), false).Cast<EntitySearchProviderAttribute>()
                        .Any(attribute => entityTypes.Count > 0 && entityTypes.All(attribute.EntityTypes.Contains)));

            SearchProviderBase provider = providerType != null ? (SearchProviderBase)Activator.CreateInstance(providerType) : new DefaultSearchProvider();
            provider.Initialize(m_workspace);
            provider.AvailableApplicationTypes = applicationTypes;
            provider.RoleTypes = roleTypes;
            provider.EntityOwnerTypes = entityOwnerTypes;
            foreach (EntityType entityType in entityTypes)
            {
                provider.EntityTypes.SetSubtypeFilter(entityType, entityTypes[entityType]);
            }
            return provider;
        }
    }
}
