// Stand-in for the client's component kinds (the framework assembly is not here): the ids under which the modules
// register their components in the workspace (Workspace.Components[kind]).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Components
{
    public static class Components
    {
        /// <summary>
        /// Builders of the timeline providers (ITimelineProviderBuilder).
        /// </summary>
        public static readonly Guid TimelineProviderBuilder = new Guid("3c6b1f0e-5f38-5b2e-9d51-1d2c4c1e7a01");

        /// <summary>
        /// Builders of the map layers (IMapLayerBuilder).
        /// </summary>
        public static readonly Guid MapLayerBuilder = new Guid("3c6b1f0e-5f38-5b2e-9d51-1d2c4c1e7a02");

        /// <summary>
        /// The incident plug-ins, which add pages to the incident dialog.
        /// </summary>
        public static readonly Guid IncidentBuilder = new Guid("3c6b1f0e-5f38-5b2e-9d51-1d2c4c1e7a03");
    }
}
