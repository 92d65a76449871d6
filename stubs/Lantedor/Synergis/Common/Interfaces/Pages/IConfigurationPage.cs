// Stand-in for the SDK's configuration page contract (the framework assembly is not here): a page of the configuration
// tool that shows and edits the entities of some types.
using System;
using System.Collections;
using System.Collections.Generic;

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

        /// <summary>The type of the entity browser view the page shows.</summary>
        Type ActiveViewType { get; }

        /// <summary>Whether the browser selects its first entity when the page shows none.</summary>
        bool AutoSelectFirstEntity { get; }

        /// <summary>The tab page of the displayed entity that is shown.</summary>
        object CurrentTabPage { get; set; }

        /// <summary>The custom items of the selected navigation bar item.</summary>
        IList CustomItems { get; }

        /// <summary>The entity types the page browses.</summary>
        Lantedor.Synergis.Common.Enumerations.IEntityTypeCollection EntityTypes { get; }

        /// <summary>Whether the displayed entity has changes not saved.</summary>
        bool IsConfigurationDirty { get; set; }

        /// <summary>The navigation bar items (sub-tasks) of the page.</summary>
        IList NavigationBarItems { get; }

        /// <summary>The role types the page browses.</summary>
        IList<Guid> RoleTypes { get; }

        IList<Guid> SelectedEntities { get; }

        /// <summary>The browser items selected in the page.</summary>
        IEnumerable SelectedItems { get; set; }

        event EventHandler ActiveViewTypeChanged;

        event EventHandler<CurrentTabPageChangedEventArgs> CurrentTabPageChanged;

        event EventHandler<DeleteCompletedEventArgs> DeleteCompleted;

        event EventHandler DisplayedEntityChanged;

        event EventHandler IsShowPartitionsEnabledChanged;

        event EventHandler<LoadConfigurationEventArgs> LoadConfiguration;

        event EventHandler<RefreshRequiredEventArgs> RefreshRequired;

        event EventHandler RenameSelectedEntityRequested;

        event EventHandler SelectedEntitiesChanged;

        bool CanDeleteSelectedEntities();

        bool DeleteSelectedEntities();

        void DisplayEntity(Guid entity);

        /// <summary>Saves or drops the unsaved changes, as the user chooses; false when the user stays on them.</summary>
        bool? EndModifications();
    }
}
