// Stand-in for the SDK's configuration page contract (the framework assembly is not here): a page of the configuration
// tool that shows and edits the entities of some types.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public interface IConfigurationPage
    {
        /// <summary>
        /// The entity that the page shows.
        /// </summary>
        Guid DisplayedEntity { get; set; }

        /// <summary>Whether the page configures this entity.</summary>
        bool IsEntitySupported(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity entity);
    }
}
