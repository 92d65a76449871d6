/*
 * A user-group node in the logged-on users tree. On expansion it adds only those child entities
 * that the owning EntityBrowserLoggedOnUsersView reports as logged on, and only if no child item
 * for that guid exists yet. It creates each new item through the provider's CreateBrowserItem, so
 * nested groups and users get the view's own item types. While the view is filtered, this step is
 * skipped.
 */
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common;
using Lantedor.Platform.Interfaces;
using Lantedor.Platform.Windows.Data;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Browser view item that represents a user group in the logged on users view.
    /// </summary>
    public class LoggedOnUserGroupsViewBrowserItem : BrowserItem
    {
        protected override string UniqueIdentifier => " 0001" + base.UniqueIdentifier;

        public LoggedOnUserGroupsViewBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
            : base(workspace, presenter, entity)
        {
            // Children starts with the Empty entry before any expansion.
            Children.Add(Empty);
        }

        /// <inheritdoc />
        public override System.Collections.Generic.IEnumerator<IContinuation> ExpandAsync()
        {
            if (Presenter.Provider is EntityBrowserLoggedOnUsersView extractor)
            {
                //If the filter is active, the treeview children are not loaded
                if (extractor.IsFiltered)
                {
                    return base.ExpandAsync();
                }

                var entitiesFiltered = Entity.Children;
                // Keeps only children present in the view's set from its last refresh.
                entitiesFiltered = extractor.FilterOutEntities(entitiesFiltered);
                entitiesFiltered.ForEach(item =>
                {
                    BrowserItem child;
                    // Guids that already have a child item are skipped, so repeated expansions add
                    // no duplicates.
                    if (TryGetChild(item, out child))
                    {
                        return;
                    }

                    IBOEntity childEntity = Proxy.EntityManager.GetEntity<IBOEntity>(item);
                    if (childEntity != null)
                    {
                        // Creating children through the provider means a nested group becomes
                        // another LoggedOnUserGroupsViewBrowserItem.
                        BrowserItem childItem = Presenter.Provider.CreateBrowserItem(childEntity);
                        AddChild(childItem);
                    }
                });
            }

            // Every path ends in the base expansion.
            return base.ExpandAsync();
        }
    }
}
