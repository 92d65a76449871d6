/*
 * Shows the public user tasks and task folders on the home page as a folder view with a breadcrumb
 * trail. RefreshData checks logon, privilege and feature availability, copies the home service's
 * folder list into m_publicTaskGroups, rebuilds the breadcrumb and starts BeginLoadPublicTasks on
 * the thread pool. That worker picks the folders and tasks that belong in the current folder.
 * OnLoadPublicTasksCompleted then builds the items on the dispatcher: Tasks gets the picked ones,
 * AllTasks gets every valid one, and all are registered. Entity added, removed, renamed or moved
 * events rebuild the hierarchy and rerun RefreshData for the current folder.
 */
using Lantedor.Platform.Interfaces.Home;
using Lantedor.Platform.Windows.Controls.HomePage.Sections.SavedTasks;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Common.XmlBusinessObjects.User;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Workspace;
using Lantedor.Workspace.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    public partial class PublicTasks : ExistingTask
    {
        /// <summary>
        /// Feature id passed to FeatureAvailabilityManager; when it is not available, the control
        /// marks itself unavailable and loads nothing.
        /// </summary>
        private const string PublicTaskFeature = "D39E8EC3-644A-4f70-B94B-F39C7F15F4D5";
        private const int AllPublicTasksTextId = 4905;
        private const int UpOneFolderTextId = 3959;

        /// <summary>
        /// Snapshot of the home service's public task folders, refilled on each refresh and read by
        /// both the UI thread and the thread-pool worker, so it is locked while filled and while
        /// the worker reads it.
        /// </summary>
        private readonly List<IFolderItem> m_publicTaskGroups = new List<IFolderItem>();
        /// <summary>
        /// Children of the current folder that exist as entities, filled by the worker and used as
        /// the task list when a folder is open.
        /// </summary>
        private List<Guid> m_existingTasks = new List<Guid>();
        /// <summary>
        /// Tasks found inside folders below the root, which the root view leaves out so they show
        /// only inside their folder.
        /// </summary>
        private List<Guid> m_ignoredTasks = new List<Guid>();

        public PublicTasks()
        {
            InitializeComponent();
        }
        #region [PublicMethods]
        /// <summary>
        /// Asks the home service, if there is one, to rebuild its public hierarchy; the event
        /// handlers call this before RefreshData so the folder list is current.
        /// </summary>
        public void BuildHomeItemHierarchy()
        {
            if (HomeService != null)
            {
                HomeService.BuildPublicHomeItemHierarchy();
            }
        }
        /// <summary>
        /// Reloads the view for a folder, where Guid.Empty means the root. It returns early when
        /// there is no workspace or proxy or the user is not logged on, and it sets IsAvailable
        /// false when the privilege or feature is missing. The actual items arrive later through
        /// the async load.
        /// </summary>
        public override void RefreshData(Guid folderToLoad)
        {
            if (Workspace == null || Proxy == null || !Proxy.Login.IsLoggedOn)
            {
                return;
            }

            // Both the ViewUserTasks privilege and the feature must be present; either missing
            // hides the control without clearing what it already holds.
            if (!Workspace.Privileges.HasPrivilege(Privilege.ViewUserTasks) || !FeatureAvailabilityManager.Instance.IsAvailable(PublicTaskFeature))
            {
                IsAvailable = false;
                return;
            }

            // Drops the previous registrations before the lists are cleared and rebuilt.
            UnregisterTasks();

            if (HomeService != null)
            {
                // A folder id that is no longer among the public groups, for example one deleted
                // by another client, falls back to the root view.
                if (!HomeService.PublicTaskGroup.Select(g => g.Guid).Contains(folderToLoad))
                {
                    folderToLoad = Guid.Empty;
                }

                HomeService.CurrentFolderId = folderToLoad; //Folder id has to be set each time we refresh the data to prevent changes in another client
            }
            // CurrentFolderGuid is read by the worker and by the completion callback, so it must
            // be set before the load starts.
            CurrentFolderGuid = folderToLoad;
            Tasks.Clear();
            AllTasks.Clear();
            // Monitor locks are reentrant, so PrefetchTasks can take the same lock again inside
            // this one.
            lock (m_publicTaskGroups)
            {
                PrefetchTasks();
            }
            // The breadcrumb is built from m_publicTaskGroups, so it must follow PrefetchTasks.
            BuildBreadcrumbHeader(folderToLoad);
            // Returns at once; the items are filled in later by OnLoadPublicTasksCompleted on the
            // dispatcher.
            BeginLoadPublicTasks(OnLoadPublicTasksCompleted);

            IsAvailable = true;
        }

        #endregion

        #region [Interface overrides]
        /// <summary>
        /// Moving items between folders requires the ModifyUserTasks privilege.
        /// </summary>
        protected override bool CanMoveItems()
        {
            return Workspace.Privileges.HasPrivilege(Privilege.ModifyUserTasks);
        }

        /// <summary>
        /// Reacts only when an update names a loaded task and carries the Moved or Name flag; any
        /// other change leaves the view as it is.
        /// </summary>
        protected override void OnEntityInvalidated(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            if (Proxy != null)
            {
                foreach (var update in e.Updates)
                {
                    foreach (var task in AllTasks)
                    {
                        if (task.EntityGuid == update.EntityGuid)
                        {
                            // Either flag is enough, since a rename or a move changes the folder
                            // tree or the labels shown.
                            if ((update.ValidFlag & ValidFlags.Moved) == ValidFlags.Moved || (update.ValidFlag & ValidFlags.Name) == ValidFlags.Name)
                            {
                                BuildHomeItemHierarchy();
                                RefreshData(CurrentFolderGuid);
                                // RefreshData has just cleared AllTasks, which this inner loop is
                                // enumerating, so it must stop here. Only the inner loop ends, and
                                // later updates then see the cleared list.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any added UserTask rebuilds and refreshes once per event, however many updates the event
        /// carries.
        /// </summary>
        private void OnEntityAdded(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityAddedEventArgs e)
        {
            foreach (var update in e.Updates)
            {
                if (update.EntityType == EntityType.UserTask)
                {
                    BuildHomeItemHierarchy();
                    RefreshData(CurrentFolderGuid);
                    return;
                }
            }
        }

        /// <summary>
        /// Same as OnEntityAdded, for removed UserTask entities.
        /// </summary>
        private void OnEntityRemoved(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityRemovedEventArgs e)
        {
            foreach (var update in e.Updates)
            {
                if (update.EntityType == EntityType.UserTask)
                {
                    BuildHomeItemHierarchy();
                    RefreshData(CurrentFolderGuid);
                    return;
                }
            }
        }

        /// <summary>
        /// The clicked element's DataContext is the FolderBreadcrumbItem, so navigation goes to
        /// that crumb's folder.
        /// </summary>
        private void OnFolderBreadcrumbItemClicked(object sender, RoutedEventArgs e)
        {
            var item = (sender as FrameworkElement).DataContext as FolderBreadcrumbItem;
            if (item != null)
            {
                RefreshData(item.FolderId);
            }
        }

        /// <summary>
        /// At the root it adds the root crumb, and inside a folder it adds an "up one folder" item
        /// pointing at the folder's parent.
        /// </summary>
        private void CreateBackButton(Guid folderToLoad)
        {
            if (folderToLoad == Guid.Empty)
            {
                if (FolderBreadcrumbItems == null)
                {
                    FolderBreadcrumbItems = new System.Collections.ObjectModel.ObservableCollection<FolderBreadcrumbItem>();
                }
                // Adds the root crumb only when no crumb already has the empty id. After
                // BuildBreadcrumbHeader clears the list for the root, Count is 0, so the crumb is
                // added.
                if (FolderBreadcrumbItems.Count == 0 || FolderBreadcrumbItems.All(i => i.FolderId != Guid.Empty))
                {
                    FolderBreadcrumbItems.Add(new FolderBreadcrumbItem(Guid.Empty, TLanguage.GetString(AllPublicTasksTextId)) { HasNext = false });
                }
                return;
            }

            // If the folder is not in m_publicTaskGroups, no back item is added.
            foreach (IFolderItem taskGroup in m_publicTaskGroups)
            {
                if (folderToLoad == taskGroup.Guid)
                {
                    UserFolderItem userFolderItem = new UserFolderItem(Workspace, TLanguage.GetString(UpOneFolderTextId), taskGroup.Parent, this, ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.MediumImage.FolderUp));
                    userFolderItem.HomeItemType = HomeItemType.Back;
                    Tasks.Add(userFolderItem);
                    break;
                }
            }
        }

        /// <summary>
        /// Builds the crumbs from the root down to the selected folder. At the root it leaves the
        /// list cleared, and CreateBackButton adds the root crumb later.
        /// </summary>
        private void BuildBreadcrumbHeader(Guid taskGroupToLoad)
        {
            FolderBreadcrumbItems?.Clear();
            if (taskGroupToLoad == Guid.Empty)
            {
                return;
            }

            Dictionary<Guid, string> crumbItems = new Dictionary<Guid, string>();
            Guid headerItem = taskGroupToLoad;

            // Walks up the Parent links. It stops at Guid.Empty or at a parent that is not a known
            // public folder, so the trail starts at the highest folder it can find.
            while (headerItem != Guid.Empty)
            {
                var item = m_publicTaskGroups.Find(x => x.Guid == headerItem);
                if (item == null)
                {
                    break;
                }
                crumbItems.Add(item.Guid, item.Name);
                headerItem = item.Parent;
            }

            // The walk collects child first. For C under B under A, it yields C, B, A, and
            // reversing gives A, B, C for display.
            crumbItems = crumbItems.Reverse().ToDictionary(i => i.Key, i => i.Value);
            FolderBreadcrumbItems = new System.Collections.ObjectModel.ObservableCollection<FolderBreadcrumbItem>(crumbItems.Select(i => new FolderBreadcrumbItem(i.Key, i.Value)));
            // Every crumb but the last gets HasNext true; in A, B, C only C has it false.
            FolderBreadcrumbItems.ForEach(i => i.HasNext = FolderBreadcrumbItems.IndexOf(i) < FolderBreadcrumbItems.Count - 1);
        }

        /// <summary>
        /// Refills the folder snapshot from the home service. Callers must hold or accept the lock
        /// on m_publicTaskGroups.
        /// </summary>
        private void PrefetchTasks()
        {
            m_publicTaskGroups.Clear();

            // If the user's layouts do not deserialize to an object, the folder list is left
            // empty.
            var layout = UserLayouts.Deserialize(Proxy.EntityManager.CurrentUser.XmlLayouts);
            if (layout == null)
            {
                return;
            }

            if (HomeService != null)
            {
                lock (m_publicTaskGroups)
                {
                    foreach (var taskGroup in HomeService.PublicTaskGroup)
                    {
                        m_publicTaskGroups.Add(taskGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the added and removed handlers before the base class subscribes its own, which
        /// include the invalidation handler overridden here.
        /// </summary>
        protected override void SubscribeProxyEvents()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityAdded += OnEntityAdded;
                Proxy.EntityManager.EntityRemoved += OnEntityRemoved;
            }
            base.SubscribeProxyEvents();
        }

        protected override void UnsubscribeProxyEvents()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityAdded -= OnEntityAdded;
                Proxy.EntityManager.EntityRemoved -= OnEntityRemoved;
            }

            base.UnsubscribeProxyEvents();
        }

        /// <summary>
        /// Runs the selection on a thread-pool thread and completes the returned AsyncResult with a
        /// mixed list of tuples: folders paired with their own id, and user tasks paired with their
        /// subtype or type id.
        /// </summary>
        public IAsyncResult BeginLoadPublicTasks(AsyncCallback callback)
        {
            var ar = new AsyncResult<List<Tuple<object, Guid>>>(callback, null);

            WaitCallback cb = delegate (object asyncState)
            {
                var tasks = new List<Tuple<object, Guid>>();
                // Holds the folder lock for the whole selection, so RefreshData's PrefetchTasks
                // cannot refill the list meanwhile.
                lock (m_publicTaskGroups)
                {
                m_existingTasks.Clear();
                m_ignoredTasks.Clear();

                IFolderItem currentFolderItem = null;
                // When a folder is open and known, its existing children become the task list.
                // Otherwise the view behaves as the root.
                if (CurrentFolderGuid != Guid.Empty)
                {
                    currentFolderItem = m_publicTaskGroups.Find(x => x.Guid == CurrentFolderGuid);
                    if (currentFolderItem != null)
                    {
                        AddExistingTasks(currentFolderItem.Children);
                    }
                }

                // Folders whose parent is the current folder are listed as subfolders.
                List<IFolderItem> taskGroupCopy = new List<IFolderItem>(m_publicTaskGroups);
                foreach (IFolderItem taskGroup in taskGroupCopy)
                {
                    if (taskGroup.Parent == CurrentFolderGuid)
                    {
                        // In the root view, everything nested under each top-level folder, at any
                        // depth, goes into m_ignoredTasks so it is not listed at the root.
                        if (currentFolderItem == null)
                        {
                            IgnoreExistingTasks(new List<Guid>(taskGroup.Children));
                        }

                        var item = new Tuple<object, Guid>(taskGroup, taskGroup.Guid);
                        tasks.Add(item);
                    }
                }

                // Inside a folder only its own existing children are candidates; at the root every
                // user task from the query is a candidate, minus the ignored ones.
                var userTasks = new List<Guid>();
                if (currentFolderItem != null)
                {
                    userTasks = m_existingTasks;
                }
                else
                {
                    userTasks = PrefetchUserTasks();
                }

                foreach (var task in userTasks)
                {
                    var sysTask = Proxy.EntityManager.GetEntity<IBOUserTask>(task);
                    if (sysTask != null)
                    {
                        // A non-empty TaskSubType takes precedence. When it is empty, TaskType
                        // selects the extension.
                        Guid userTaskId = sysTask.TaskSubType != Guid.Empty ? sysTask.TaskSubType : sysTask.TaskType;
                        ITaskExtension plugin = Workspace.TaskExtensions.GetChild(userTaskId);

                        // Tasks without a matching task extension are dropped here.
                        if (plugin != null && !m_ignoredTasks.Contains(task))
                        {
                            var item = new Tuple<object, Guid>(sysTask, userTaskId);
                            tasks.Add(item);
                        }
                    }
                }
                }

                // Completion runs after the lock is released, so the callback can use the list
                // without waiting on the worker.
                ar.Complete(tasks);
            };
            ThreadPool.QueueUserWorkItem(cb);

            return ar;
        }

        /// <summary>
        /// Keeps only the children that still exist as entities in the entity manager.
        /// </summary>
        private void AddExistingTasks(List<Guid> currentFolderChilds)
        {
            foreach (var child in currentFolderChilds)
            {
                if (Workspace.Proxy.EntityManager.EntityExist(child, true))
                {
                    m_existingTasks.Add(child);
                }
            }
        }

        /// <summary>
        /// Recurses through nested folders. Each child that exists as an entity is ignored, whether
        /// it is a task or a folder id.
        /// </summary>
        private void IgnoreExistingTasks(List<Guid> childs)
        {
            foreach (var child in childs)
            {
                var taskGroup = m_publicTaskGroups.Find(x => x.Guid == child);
                if (taskGroup != null)
                {
                    IgnoreExistingTasks(new List<Guid>(taskGroup.Children));
                }
                // Checked after the recursion, so a folder's descendants are added before the
                // folder's own id.
                if (Workspace.Proxy.EntityManager.EntityExist(child, true))
                {
                    m_ignoredTasks.Add(child);
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. It splits the result into tasks and folders, then rebuilds
        /// the item lists on the dispatcher.
        /// </summary>
        private void OnLoadPublicTasksCompleted(IAsyncResult ar)
        {
            // Both helpers read the same AsyncResult and filter it by item type.
            var result = EndGetPublicTasks(ar);
            var resultGroups = EndGetPublicTaskGroups(ar);
            var pageService = Workspace.Services.Get<IPageService>();

            Action callback = delegate
            {
                Tasks.Clear();
                UnregisterTasks(AllTasks.ToList());
                AllTasks.Clear();

                // Must come after Tasks.Clear so the back item stays first in Tasks.
                CreateBackButton(CurrentFolderGuid);
                // Queries all user tasks again instead of using the worker's list. The worker's
                // result only decides which items are also shown in Tasks.
                var userTasks = PrefetchUserTasks();
                if (result != null)
                {
                    foreach (var task in userTasks)
                    {
                        var publicTask = Workspace.Proxy.EntityManager.GetEntity<IBOUserTask>(task);
                        if (publicTask != null)
                        {
                            Guid userTaskId = publicTask.TaskSubType != Guid.Empty ? publicTask.TaskSubType : publicTask.TaskType;
                            ITaskExtension plugin = Workspace.TaskExtensions.GetChild(userTaskId);

                            if (plugin != null && plugin.IsValid)
                            {
                                var desc = TaskProvider.GetTaskDescriptor(plugin.Id);
                                var localItem = result.Find(x => x.Item1.Guid == task);

                                if (desc != null)
                                {
                                    var userTaskItem = new UserTaskItem(Workspace, pageService, publicTask, desc.Thumbnail, publicTask.LogicalID);
                                    // Shown only when the descriptor supports the running
                                    // application and the worker selected the task for this
                                    // folder. Otherwise it still goes into AllTasks below.
                                    if (desc.SupportedApplications.Contains(Workspace.ApplicationType) && localItem != null)
                                    {
                                        Tasks.Add(userTaskItem);
                                    }

                                    // AllTasks holds every valid task regardless of folder, and it
                                    // is what gets registered.
                                    AllTasks.Add(userTaskItem);
                                }
                            }
                        }
                    }
                }

                if (resultGroups != null)
                {
                    // Every known folder goes into AllTasks; only the subfolders the worker picked
                    // go into Tasks.
                    foreach (var taskGroup in m_publicTaskGroups)
                    {
                        var folderItem = new UserFolderItem(Workspace, taskGroup.Name, taskGroup.Guid, this, Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.LargeImage.TaskFolder));
                        var localItem = resultGroups.Find(x => x.Item1.Guid == taskGroup.Guid);
                        if (localItem != null)
                        {
                            Tasks.Add(folderItem);
                        }

                        AllTasks.Add(folderItem);
                    }
                }

                // Registration follows the rebuild, so it matches the UnregisterTasks call at the
                // start of this callback.
                RegisterTasks(AllTasks.ToList(), TLanguage.GetString(AllPublicTasksTextId), HomeGroupPriorities.PublicTasks);
                if (HomeService != null)
                {
                    HomeService.Refresh();
                    IsSortedByType = HomeService.RetrieveSortedByPublic();
                    ApplySort(false);
                }
            };

            Dispatcher.BeginInvoke(callback);
        }

        /// <summary>
        /// Returns the folder entries of the worker's result; any other kind of IAsyncResult yields
        /// an empty list.
        /// </summary>
        private List<Tuple<IFolderItem, Guid>> EndGetPublicTaskGroups(IAsyncResult ar)
        {
            var taskGroups = new List<Tuple<IFolderItem, Guid>>();
            var result = ar as AsyncResult<List<Tuple<object, Guid>>>;
            if (result != null)
            {
                foreach (var item in result.Result)
                {
                    var tree = item.Item1 as IFolderItem;
                    if (tree != null)
                    {
                        taskGroups.Add(new Tuple<IFolderItem, Guid>(tree, item.Item2));
                    }
                }
            }
            return taskGroups;
        }

        /// <summary>
        /// Returns the user-task entries of the worker's result; any other kind of IAsyncResult
        /// yields an empty list.
        /// </summary>
        private List<Tuple<IBOUserTask, Guid>> EndGetPublicTasks(IAsyncResult ar)
        {
            var tasks = new List<Tuple<IBOUserTask, Guid>>();
            var result = ar as AsyncResult<List<Tuple<object, Guid>>>;
            if (result != null)
            {
                foreach (var item in result.Result)
                {
                    if (item.Item1 is Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOUserTask)
                    {
                        tasks.Add(new Tuple<IBOUserTask, Guid>(item.Item1 as IBOUserTask, item.Item2));
                    }
                }
            }
            return tasks;
        }

        /// <summary>
        /// Returns the guids of all UserTask entities found by a type query, or an empty list when
        /// the query fails or finds none.
        /// </summary>
        private List<Guid> PrefetchUserTasks()
        {
            var loadedTasks = new List<Guid>();

            EntityTypeQuery query = new EntityTypeQuery();
            query.QueryTypeData.Add(new EntityTypeQueryData(EntityType.UserTask));

            WFEntityQueryResult taskQueryResult = Proxy.EntityManager.ExecuteEntityQuery(query);
            // The follow-up guid query is sent only when the type query found tasks.
            if (taskQueryResult.Successful && taskQueryResult.Results.Count > 0)
            {
                loadedTasks.AddRange(taskQueryResult.Results);
                // The guid query asks for the name, order and moved data of each found task. Only
                // the type query's guids are returned.
                ValidFlags validFlagTask = ValidFlags.Name | ValidFlags.Order | ValidFlags.Moved;
                EntityGuidQuery guidQuery = new EntityGuidQuery();

                foreach (var task in taskQueryResult.Results)
                {
                    guidQuery.QueryData.Add(task, new EntityGuidQueryData(task, EntityType.UserTask, validFlagTask));
                }

                Proxy.EntityManager.ExecuteEntityQuery(guidQuery);
            }

            return loadedTasks;
        }
        #endregion

    }

    /// <summary>
    /// Bindable crumb for the breadcrumb bar. It holds a folder id, where Guid.Empty means the
    /// root, a display name, and whether another crumb follows.
    /// </summary>
    public class FolderBreadcrumbItem : DependencyObject
    {
        public static readonly DependencyProperty FolderNameProperty = DependencyProperty.Register("FolderName", typeof(string), typeof(FolderBreadcrumbItem), new PropertyMetadata(null));
        public static readonly DependencyProperty FolderIdProperty
            = DependencyProperty.Register("FolderId", typeof(Guid), typeof(FolderBreadcrumbItem), new PropertyMetadata(default(Guid)));

        /// <summary>
        /// Set by BuildBreadcrumbHeader; CreateBackButton sets it false on the root crumb.
        /// </summary>
        public bool HasNext
        {
            get { return (bool)GetValue(HasNextProperty); }
            set { SetValue(HasNextProperty, value); }
        }
        public static readonly DependencyProperty HasNextProperty = DependencyProperty.Register("HasNext", typeof(bool), typeof(FolderBreadcrumbItem), new PropertyMetadata(false));

        public string FolderName
        {
            get { return (string)GetValue(FolderNameProperty); }
            set { SetValue(FolderNameProperty, value); }
        }

        public Guid FolderId
        {
            get { return (Guid)GetValue(FolderIdProperty); }
            set { SetValue(FolderIdProperty, value); }
        }

        public FolderBreadcrumbItem(Guid id, string name)
        {
            FolderId = id;
            FolderName = name;
        }
    }

}
