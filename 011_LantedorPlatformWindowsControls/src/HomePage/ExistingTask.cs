using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Shell;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Platform.Interfaces.Home;
using Lantedor.Platform.Windows.Controls.HomePage.Sections.SavedTasks;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Windows.Data.Comparers;
using Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using EventArgs = System.EventArgs;
using LinqEnumerable = System.Linq.Enumerable;

#pragma warning disable SA1306 // Field names should begin with lower-case letter

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// Class Existing Task.
    /// </summary>
    public class ExistingTask : UserControl, IWorkspaceExtension, IDisposable
    {
        #region Dependency properties

        /// <summary>
        /// Identifies the <see cref="IsAvailable"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty IsAvailableProperty = DependencyProperty.Register(
            "IsAvailable", typeof(bool), typeof(ExistingTask), new UIPropertyMetadata(false));

        /// <summary>
        /// Indicates if the current control is available or not.
        /// </summary>
        public bool IsAvailable
        {
            get => (bool)GetValue(IsAvailableProperty);
            set => SetValue(IsAvailableProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="IsSortedByType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSortedByTypeProperty = DependencyProperty.Register(
            "IsSortedByType", typeof(bool), typeof(ExistingTask),
            new PropertyMetadata(false, OnPropertyIsSortedByTypeChanged));

        /// <summary>
        /// Boolean indicates if the tasks are sorted by type (default : false)
        /// </summary>
        public bool IsSortedByType
        {
            get => (bool)GetValue(IsSortedByTypeProperty);
            set => SetValue(IsSortedByTypeProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="FolderBreadcrumbItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FolderBreadcrumbItemsProperty = DependencyProperty.Register(
            "FolderBreadcrumbItems", typeof(ObservableCollection<FolderBreadcrumbItem>), typeof(ExistingTask),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets the list of breadcrumb items.
        /// </summary>
        public ObservableCollection<FolderBreadcrumbItem> FolderBreadcrumbItems
        {
            get => (ObservableCollection<FolderBreadcrumbItem>)GetValue(FolderBreadcrumbItemsProperty);
            set => SetValue(FolderBreadcrumbItemsProperty, value);
        }

        #endregion

        private UserTaskHelper m_taskHelper;
        protected Point m_startPoint;
        protected bool m_isDragging;

        /// <summary>
        /// Gets the proxy.
        /// </summary>
        /// <value>The proxy.</value>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// The tasks are observable collections to be linked to items controls
        /// </summary>
        public ObservableCollection<UserHomeItem> Tasks { get; private set; }

        /// <summary>
        /// Gets or sets all the tasked from the current tasks folder.
        /// </summary>
        public ObservableCollection<UserHomeItem> AllTasks { get; set; }

        /// <summary>
        /// The workspace currently executing the extension
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the home service instance.
        /// </summary>
        protected IHomeService HomeService { get; private set; }

        /// <summary>
        /// Gets or sets the GUID of the folder to be loaded.
        /// </summary>
        protected Guid CurrentFolderGuid { get; set; }

        /// <summary>
        /// Class constructor
        /// </summary>
        public ExistingTask()
        {
            AllTasks = new ObservableCollection<UserHomeItem>();
            Tasks = new ObservableCollection<UserHomeItem>();

            FolderBreadcrumbItems = new ObservableCollection<FolderBreadcrumbItem>();
        }

        #region Dispose

        /// <inheritdoc />
        public virtual void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">True if the method was called by the IDispose folder Dispose, False if by the GC</param>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeProxyEvents();
                UnsubscribeHomeService();
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Called when [property is sorted by type changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private static void OnPropertyIsSortedByTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var extension = d as ExistingTask;
            extension?.IsSortedByTypeChanged();
        }

        /// <summary>
        /// Called when [entity invalidated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EntityInvalidatedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
        }

        private void OnFolderModified(object sender, EventArgs e)
        {
            RefreshData(CurrentFolderGuid);
        }
        
        /// <summary>
        /// Called when [proxy logged on].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="LoggedOnEventArgs" /> instance containing the event data.</param>
        protected void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
        {
            HomeService = Workspace.Services.Get<IHomeService>();
            SubscribeHomeService();
            RefreshData(Guid.Empty);
        }

        /// <summary>
        /// Called when [proxy logging off].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="LoggingOffEventArgs" /> instance containing the event data.</param>
        protected void OnProxyLoggingOff(object sender, LoggingOffEventArgs e)
        {
            UnsubscribeHomeService();
            if (!e.Cancel)
                UnregisterTasks();
        }

        protected void OnTaskItemDragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("HomeItem") || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        protected void OnTaskItemDrop(object sender, DragEventArgs e)
        {
            var droppedTask = e.Data.GetData("HomeItem") as HomeItemButtonBase;
            var targetFolder = sender as UserTaskItemButton;

            if (droppedTask != null && targetFolder != null)
            {
	            var homeItem = droppedTask.DataContext as UserHomeItem;
	            var targetHomeItem = targetFolder.DataContext as UserFolderItem;

	            if (homeItem != null && targetHomeItem != null && targetHomeItem.HomeId != homeItem.HomeId)
                {
	                // move the item in the folder
	                homeItem.Move(targetHomeItem.HomeId, HomeService.CurrentFolderId);
                }
            }
            m_isDragging = false;
        }

        protected void OnTasksPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_isDragging = false;
            m_startPoint = e.GetPosition(null);
        }

        protected void OnTasksPreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(null);
            Vector diff = m_startPoint - mousePos;

            if (CanMoveItems() && e.LeftButton == MouseButtonState.Pressed && m_isDragging == false)
            {
                // Get the dragged ListViewItem
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // get the parent items control
                    var itemsControl = sender as HeaderedItemsControl;

                    // get the dragged task
                    var taskItemButton = e.OriginalSource as HomeItemButtonBase;
                    if (itemsControl != null && taskItemButton != null && e.LeftButton == MouseButtonState.Pressed)
                    {
                        var dragData = new DataObject("HomeItem", taskItemButton);
                        DragDrop.DoDragDrop(taskItemButton, dragData, DragDropEffects.Move);
                        m_isDragging = true;
                    }
                }
            }
        }

        #endregion

        #region IWorkspaceExtension

        /// <inheritdoc />
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException("workspace");
            }

            // deal with the workspace instance
            Workspace = workspace as IWorkspace;

            if (Workspace != null)
            {
                // create an helper to find the tasks according to their scope
                m_taskHelper = new UserTaskHelper(Workspace);

                // get a shortcut to the proxy
                Proxy = Workspace.Proxy;

                // deal with the proxy message related to User Task changes
                SubscribeProxyEvents();

                // init the task registration
                RefreshData(Guid.Empty);

                // almost everybody would want to see them sorted alphabetically instead of groups
                ApplySort();
            }
        }

        #endregion

        /// <summary>
        /// Fill the internal tables after the existing tasks have changed
        /// </summary>
        public virtual void RefreshData(Guid folderToLoad)
        {
        }

        /// <summary>
        /// Apply the current sort order
        /// </summary>
        protected void ApplySort()
        {
            ApplySort(true);
        }

        protected virtual bool CanMoveItems()
        {
            return true;
        }
        
        /// <summary>
        /// Apply the current sort order
        /// </summary>
        protected void ApplySort(bool isManualSort)
        {
            var sortDescriptions = new SortDescriptionCollection();

            // calling the Items.Refresh seem to cause problem with the grouping (with no timestamp in the description)
            // Keep using the ListCollectionView.Refresh method (which is slower but active the sorting on all groups)
            var view = CollectionViewSource.GetDefaultView(Tasks) as ListCollectionView;

            if (view != null)
            {
                view.SortDescriptions.Clear();
                view.Refresh();

                if (IsSortedByType)
                {
                    sortDescriptions.Add(new SortDescription("HomeItemType", ListSortDirection.Ascending));
                    sortDescriptions.Add(new SortDescription("TaskType", ListSortDirection.Ascending));
                    sortDescriptions.Add(new SortDescription("TaskSubType", ListSortDirection.Ascending));
                    sortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                }
                else
                {
                    sortDescriptions.Add(new SortDescription("HomeItemType", ListSortDirection.Ascending));
                    sortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    sortDescriptions.Add(new SortDescription("TaskType", ListSortDirection.Ascending));
                    sortDescriptions.Add(new SortDescription("TaskSubType", ListSortDirection.Ascending));
                }

                view.CustomSort = new NaturalSortComparer(sortDescriptions);

                view.Refresh();



                if (Tasks.Count > 0)
                {
	                var homeService = Workspace.Services.Get<IHomeService>();
	                if (homeService != null && isManualSort)
	                {
		                var firstTask = Tasks[0];
		                var scope = m_taskHelper.GetScope(firstTask.EntityGuid);
		                switch (scope)
		                {
			                case UserTaskScope.Global:
				                homeService.SaveSortByTasks(IsSortedByType, UserTaskScope.Global);
				                break;
			                case UserTaskScope.Local:
				                homeService.SaveSortByTasks(IsSortedByType, UserTaskScope.Local);
				                break;
		                }
	                }
                }
            }
        }

        /// <summary>
        /// Called when [property is sorted by type changed].
        /// </summary>
        protected void IsSortedByTypeChanged()
        {
            ApplySort();
        }

        /// <summary>
        /// Register the tasks into the home service
        /// </summary>
        protected void RegisterTasks(List<UserHomeItem> tasks, string category, int categoryPriority)
        {
            // can be null in the design view in VS 2010
            if (Workspace == null)
                return;

            // register the tasks in the workspace
            var homeService = Workspace.Services.Get<IHomeService>();
            if (homeService != null)
            {
                foreach (UserHomeItem task in tasks)
                {
                    task.HomeGroup = category;
                    homeService.Register(task, categoryPriority);
                }
            }
        }

        private void SubscribeHomeService()
        {
            if (HomeService != null)
            {
                HomeService.FolderModified += OnFolderModified;
            }
        }

        /// <summary>
        /// Subscribe proxy event
        /// </summary>
        protected virtual void SubscribeProxyEvents()
        {
            if (Proxy != null)
            {
	            Proxy.LoggedOn += OnProxyLoggedOn;
                Proxy.LoggingOff += OnProxyLoggingOff;
                Proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
            }
        }

        protected void UnregisterTasks()
        {
            if (AllTasks != null)
            {
                UnregisterTasks(LinqEnumerable.ToList(EnumerableExtras.Cast<UserHomeItem>(AllTasks)));

                if (HomeService != null)
                {
                    HomeService.Refresh();
                }
            }
        }

        protected void UnregisterTasks(List<UserHomeItem> tasks)
        {
            // can be null in the design view in VS 2010
            if (Workspace == null)
                return;

            // unregister the tasks from the workspace
            var homeService = Workspace.Services.Get<IHomeService>();
            if (homeService != null && tasks != null)
            {
                foreach (UserHomeItem task in tasks)
                {
	                homeService.UnRegister(task);
                }
            }
        }

        /// <summary>
        /// Unsubscibe proxy events to management user task updates.
        /// </summary>
        protected virtual void UnsubscribeProxyEvents()
        {
            if (Proxy != null)
            {
	            Proxy.LoggedOn -= OnProxyLoggedOn;
                Proxy.LoggingOff -= OnProxyLoggingOff;
                Proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
            }
        }

        private void UnsubscribeHomeService()
        {
            if (HomeService != null)
            {
                HomeService.FolderModified -= OnFolderModified;
            }
        }
    }
}
