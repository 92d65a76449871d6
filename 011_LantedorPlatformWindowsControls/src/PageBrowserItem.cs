using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Base entity item that loads its children by pages.
    /// </summary>
    public abstract class PageBrowserItem : BrowserItem
    {
        #region Fields

        HashSet<Guid> m_currentResults = new HashSet<Guid>();

        #endregion

        #region Properties

        /// <summary>
        /// If the provider indicated when fetching the children that more results are available
        /// </summary>
        public bool CanShowMore { get; protected set; }

        /// <summary>
        /// Gets or sets the current page.
        /// </summary>
        protected int CurrentPage { get; set; }

        /// <summary>
        /// Gets or sets the size of a result page.
        /// </summary>
        protected int PageSize { get; set; }

        /// <summary>
        /// Show more item for this page.
        /// </summary>
        public ShowMoreBrowserItem ShowMoreItem { get; set; }

        /// <summary>
        /// Gets the unique identifier to use in the flat view.
        /// </summary>
        protected override string UniqueIdentifier
        {
            get
            {
                var identifier = base.UniqueIdentifier;

                if (Entity.EntityGuid == Guids.SystemPartition)
                    return $" 01{identifier}";
                else
                    return $" 00{identifier}";
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PageBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="presenter">The browser presenter.</param>
        /// <param name="partition">The entity.</param>
        public PageBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity partition) : base(workspace, presenter, partition)
        {
            Children.Add(Empty);
            CurrentPage = 1;
            PageSize = 500;

            var appconfig = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (appconfig != null)
            {
                PageSize = appconfig.Presentation.PageSize;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Collapses this [un]expanded
        /// </summary>
        public override void Collapse()
        {
            GoToFirstPage();
            base.Collapse();
        }

        /// <summary>
        /// Removes the item.
        /// </summary>
        /// <param name="item">The child.</param>
        public override void RemoveChild(BrowserItem item)
        {
            m_currentResults.Remove(item.Guid);
            base.RemoveChild(item);
        }

        /// <summary>
        /// Requests the refresh. Refreshing the show more item for example.
        /// </summary>
        public void RequestRefresh()
        {
            if (ShowMoreItem != null)
                ShowMoreItem.IsRefresh = true;
        }

        /// <summary>
        /// Goes to first page.
        /// </summary>
        internal void GoToFirstPage()
        {
            m_currentResults.Clear();
            CurrentPage = 1;
            CanShowMore = false;
        }

        /// <summary>
        /// Goes to next page.
        /// </summary>
        internal void GoToNextPage()
        {
            Callflow.BeginExecuteNow(GoToNextPageAsync(), null);
        }

        /// <summary>
        /// Goes to next page.
        /// </summary>
        internal IEnumerator<IContinuation> GoToNextPageAsync()
        {
            CurrentPage++;
            return CompleteExpandAsync();
        }

        /// <summary>
        /// Inserts the children after expanding the [un]expanded
        /// </summary>
        /// <param name="includedChildren">Collection of children guid returned by expanding the [un]expanded</param>
        protected override IEnumerator<IContinuation> InsertChildrenAsync(IEnumerable<Guid> includedChildren)
        {
            // Load the browser items on the thread's dispatcher
            yield return WorkerThreadContinuation.Switch(ExpandThread);
            var continuation = Callflow.CreateContinuation(base.InsertChildrenAsync(includedChildren), true);
            yield return continuation;
            continuation.EndContinuation();

            // Switch to UI thread to add the item
            yield return DispatcherContinuation.Switch(Dispatcher);

            if (CanShowMore)
            {
                var showMoreItem = new ShowMoreBrowserItem(m_workspace, Presenter, Entity);
                ShowMoreItem = showMoreItem;
                Children.Add(showMoreItem);
            }
        }

        /// <summary>
        /// Expands [un]expanded asynchronously.
        /// </summary>
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            // Get the currently relevant page that we should load
            var continuation = Callflow.CreateContinuation(QueryCurrentPageAsync(), true);
            yield return continuation;
            continuation.EndContinuation();

            // Fetch the entities
            var childrenGuids = (List<Guid>)continuation.Result;
            foreach (var childGuid in childrenGuids)
            {
                m_currentResults.Add(childGuid);
            }

            yield return new CallFlowReturn(m_currentResults);
        }

        /// <summary>
        /// Queries the current page asynchronously.
        /// </summary>
        protected abstract IEnumerator<IContinuation> QueryCurrentPageAsync();
        #endregion
    }
}
