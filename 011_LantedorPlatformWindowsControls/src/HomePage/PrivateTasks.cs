/*
 * Shows the current user's private tasks and task folders on the home page, one folder level at a
 * time, with a breadcrumb trail and a back button for moving through the folder tree. RefreshData
 * drives each load on the UI thread: it checks privilege and feature availability, fills the two
 * private lists from the current user's layout XML and from HomeService, builds the breadcrumb,
 * then starts BeginLoadPrivateTasks. That method scans those lists on a thread pool thread under
 * both list locks and picks the entries visible in CurrentFolderGuid. OnLoadPrivateTasksCompleted
 * splits the result into tasks and folders and rebuilds Tasks and AllTasks on the Dispatcher.
 * Breadcrumb clicks and invalidation of the current user's entity both re-enter RefreshData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    public partial class PrivateTasks : ExistingTask
    {
        /// <summary>
        /// Direct task children of the current folder, refilled by each background scan and read
        /// only when a folder is open.
        /// </summary>
        List<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IUserTask> m_existingTasks = new List<Synergis.Common.Interfaces.DatastoreProxy.Entities.IUserTask>();
        /// <summary>
        /// Ids of tasks filed under some folder; at the root these are hidden so only unfiled tasks
        /// show beside the top-level folders.
        /// </summary>
        List<Guid> m_ignoredTasks = new List<Guid>();
        /// <summary>
        /// Tasks from the user's layout XML that have a valid task extension and support the
        /// current application type; guarded by locking the list itself.
        /// </summary>
        private readonly List<Synergis.Common.Interfaces.DatastoreProxy.Entities.IUserTask> m_privateTasks = new List<Synergis.Common.Interfaces.DatastoreProxy.Entities.IUserTask>();
        /// <summary>
        /// Folders copied from HomeService.PrivateTaskGroup by PrefetchTasks; also used as a lock
        /// object.
        /// </summary>
        private readonly List<Platform.Interfaces.Home.IFolderItem> m_privateTaskGroups = new List<Platform.Interfaces.Home.IFolderItem>();

        public PrivateTasks()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reloads the view for folderToLoad; an unknown folder id falls back to the root
        /// (Guid.Empty).
        /// </summary>
        public override void RefreshData(Guid folderToLoad)
        {
            // Nothing can be loaded without a workspace and a logged-on proxy, so the view is left
            // as it is.
            if (this.Workspace == null || Proxy == null || !Proxy.Login.IsLoggedOn)
                return;

            // The view is hidden when the user lacks ManagePrivateTasks or the feature with this
            // fixed id is unavailable.
            if (!this.Workspace.Privileges.HasPrivilege(Synergis.Common.Enumerations.Privilege.ManagePrivateTasks)
                || !Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(new string[] { "D39E8EC3-644A-4f70-B94B-F39C7F15F4D5" }))
            {
                this.IsAvailable = false;
                return;
            }

            UnregisterTasks();
            BuildHomeItemHierarchy();

            if (HomeService != null)
            {
                // Validates the requested folder against the folders currently known to
                // HomeService, so a deleted folder id opens the root instead.
                if (!HomeService.PrivateTaskGroup.Select(g => g.Guid).Contains(folderToLoad))
                    folderToLoad = Guid.Empty;

                HomeService.CurrentFolderId = folderToLoad;
            }

            CurrentFolderGuid = folderToLoad;
            // Both collections are cleared before the background load so stale items are not shown
            // while it runs.
            this.Tasks.Clear();
            AllTasks.Clear();
            // PrefetchTasks must run before BuildBreadcrumbHeader and the background scan, because
            // both read the lists it fills.
            PrefetchTasks();
            BuildBreadcrumbHeader(folderToLoad);
            BeginLoadPrivateTasks(OnLoadPrivateTasksCompleted);
            this.IsAvailable = true;
        }

        public void BuildHomeItemHierarchy()
        {
            if (HomeService != null)
            {
                HomeService.BuildPrivateHomeItemHierarchy();
            }
        }

        /// <summary>
        /// Moving items needs the same privilege that makes the view available.
        /// </summary>
        protected override bool CanMoveItems()
        {
            return this.Workspace.Privileges.HasPrivilege(Synergis.Common.Enumerations.Privilege.ManagePrivateTasks);
        }

        /// <summary>
        /// Runs the folder scan on a thread pool thread and returns an AsyncResult whose list holds
        /// each visible folder paired with its own Guid and each visible task paired with its
        /// subtype, or its type when the subtype is empty.
        /// </summary>
        public IAsyncResult BeginLoadPrivateTasks(AsyncCallback callback)
        {
            var ar = new AsyncResult<List<Tuple<object, Guid>>>(callback, null);
            WaitCallback BeginLoadData = a =>
            {
                // Both locks are held for the whole scan so PrefetchTasks cannot clear or refill
                // either list part way through.
                lock (m_privateTasks)
                lock (m_privateTaskGroups)
                {
                m_existingTasks.Clear();
                m_ignoredTasks.Clear();

                var tasks = new List<Tuple<object, Guid>>();
                var serializationService = this.Workspace.Services.Get<Epsilon.Common.Interfaces.Serialization.ISerializationService>();
                // The service itself is not used; when it is missing the scan completes with an
                // empty list.
                if (serializationService != null)
                {
                    Platform.Interfaces.Home.IFolderItem currentFolder = null;
                    // At the root currentFolder stays null, which later selects the root rules for
                    // filtering.
                    if (CurrentFolderGuid != Guid.Empty)
                    {
                        currentFolder = m_privateTaskGroups.Find(x => x.Guid == CurrentFolderGuid);
                        if (currentFolder != null)
                        {
                            AddExistingTasks(currentFolder.Children);
                        }
                    }

                    var subFolder = new List<Platform.Interfaces.Home.IFolderItem>(m_privateTaskGroups);
                    foreach (var group in subFolder)
                    {
                        // Only folders whose parent is the open folder are listed, so the view
                        // shows one level of the tree.
                        if (group.Parent == CurrentFolderGuid)
                        {
                            // At the root every task under a top-level folder, at any depth, is
                            // marked ignored. Example: root folder G holds task T1 and folder H,
                            // which holds T2; T1 and T2 are ignored and the root shows G plus only
                            // unfiled tasks.
                            if (currentFolder == null)
                            {
                                IgnoreExistingTasks(new List<Guid>(group.Children));
                            }
                            var item = new Tuple<object, Guid>(group, group.Guid);
                            tasks.Add(item);
                        }
                    }

                    var privateTaskFlitered = new List<Synergis.Common.Interfaces.DatastoreProxy.Entities.IUserTask>();
                    // At the root all prefetched tasks are candidates (minus ignored ones); inside
                    // a folder only that folder's direct tasks are.
                    privateTaskFlitered = currentFolder == null ? m_privateTasks : m_existingTasks;
                    foreach (var task in privateTaskFlitered)
                    {
                        if (!tasks.Contains(new Tuple<object, Guid>(task, task.Guid)))
                        {
                            var taskTypeSubtype = task.TaskSubType != Guid.Empty ? task.TaskSubType : task.TaskType;
                            var taskExtension = this.Workspace.TaskExtensions.GetChild(taskTypeSubtype);
                            // A task is dropped when no extension exists for its subtype or type,
                            // or when it was marked ignored above.
                            if (taskExtension != null && !m_ignoredTasks.Contains(task.Guid))
                            {
                                var item = new Tuple<object, Guid>(task, taskTypeSubtype);
                                tasks.Add(item);
                            }
                        }
                    }
                }

                // Completes the async result with the folders first, then the tasks, in list
                // order.
                ar.Complete(tasks);
                }
            };
            ThreadPool.QueueUserWorkItem(BeginLoadData);
            return ar;
        }

        /// <summary>
        /// Reloads the open folder when an update for the current user carries the Derived flag;
        /// the break ensures one reload even if several such updates arrive together.
        /// </summary>
        protected override void OnEntityInvalidated(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            if (Proxy != null)
            {
                foreach (var update in e.Updates)
                {
                    if (update.EntityGuid == Proxy.CurrentUserGuid && update.IsFlagSet(Synergis.Common.Enumerations.ValidFlags.Derived))
                    {
                        BuildHomeItemHierarchy();
                        RefreshData(CurrentFolderGuid);
                        break;
                    }
                }
            }
        }

        private void OnFolderBreadcrumbItemClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The breadcrumb item is taken from the clicked element's DataContext; other senders
            // or contexts are ignored.
            var i = (sender as FrameworkElement).DataContext as FolderBreadcrumbItem;

            if (i != null)
            {
                RefreshData(i.FolderId);
            }
        }

        /// <summary>
        /// Refills m_privateTasks and m_privateTaskGroups from scratch; if the layout XML yields
        /// nothing, both lists stay empty.
        /// </summary>
        private void PrefetchTasks()
        {
            lock (m_privateTasks)
                m_privateTasks.Clear();
            lock (m_privateTaskGroups)
                m_privateTaskGroups.Clear();
            Sentinel.Common.XmlBusinessObjects.User.UserLayouts uerLayouts = Sentinel.Common.XmlBusinessObjects.User.UserLayouts.Deserialize(Proxy.EntityManager.CurrentUser.XmlLayouts);
            if (uerLayouts == null)
                return;

            if (HomeService != null)
            {
                lock (m_privateTasks)
                {
                    // A task is kept only when its extension is valid and its descriptor lists the
                    // workspace's application type.
                    foreach (var child in uerLayouts.PrivateTasks)
                    {
                        var taskTypeSubtype = child.TaskSubType != Guid.Empty ? child.TaskSubType : child.TaskType;
                        var taskExtension = this.Workspace.TaskExtensions.GetChild(taskTypeSubtype);
                        if (taskExtension != null && taskExtension.IsValid)
                        {
                            var taskDescriptor = Synergis.Windows.Data.Tasks.TaskProvider.GetTaskDescriptor(taskTypeSubtype);
                            if (taskDescriptor != null && taskDescriptor.SupportedApplications.Contains(this.Workspace.ApplicationType))
                            {
                                m_privateTasks.Add(child);
                            }
                        }
                    }
                }

                lock (m_privateTaskGroups)
                {
                    foreach (var folder in HomeService.PrivateTaskGroup)
                    {
                        m_privateTaskGroups.Add(folder);
                    }
                }
            }
        }

        /// <summary>
        /// At the root, adds a root breadcrumb entry unless one with an empty FolderId already
        /// exists. Inside a folder, adds a Back item that targets the folder's parent; it is called
        /// right after Tasks.Clear, so the Back item comes first.
        /// </summary>
        private void CreateBackButton(Guid folderToLoad)
        {
            if (folderToLoad == Guid.Empty)
            {
                if (FolderBreadcrumbItems == null)
                    FolderBreadcrumbItems = new ObservableCollection<FolderBreadcrumbItem>();

                if (FolderBreadcrumbItems.Count == 0 || FolderBreadcrumbItems.All(i => i.FolderId != Guid.Empty))
                {
                    FolderBreadcrumbItems.Add(new FolderBreadcrumbItem(Guid.Empty,
                            Sentinel.Resources.TLanguage.GetString(4904)) { HasNext = false });
                }
                return;
            }

            foreach (var folder in m_privateTaskGroups)
            {
                if (folderToLoad == folder.Guid)
                {
                    var backButton = new Sections.SavedTasks.UserFolderItem(this.Workspace, Sentinel.Resources.TLanguage.GetString(3959), folder.Parent, this,
                           Sentinel.Resources.ImageProvider.GetImageSource((Sentinel.Common.Enumerations.Images.MediumImage)29));
                    backButton.HomeItemType = Platform.Interfaces.Home.HomeItemType.Back;
                    Tasks.Add(backButton);
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the breadcrumb from the root down to taskGroupToLoad; for the root it stays
        /// empty and CreateBackButton adds the root entry later.
        /// </summary>
        private void BuildBreadcrumbHeader(Guid taskGroupToLoad)
        {
            FolderBreadcrumbItems?.Clear();

            if (taskGroupToLoad == Guid.Empty)
                return;

            var gold = new Dictionary<Guid, string>();
            var headerItem = taskGroupToLoad;

            // Walks up the parent chain, stopping at the root or at a folder that is not in the
            // list.
            while (headerItem != Guid.Empty)
            {
                var folder = m_privateTaskGroups.Find(x => x.Guid == headerItem);
                if (folder != null)
                {
                    gold.Add(folder.Guid, folder.Name);
                }
                headerItem = folder != null ? folder.Parent : Guid.Empty;
            }

            // The walk collects the leaf first, so the order is reversed. Example: C inside B
            // inside A gives C,B,A, reversed to A,B,C with HasNext true, true, false.
            gold = gold.Reverse().ToDictionary(i => i.Key, i => i.Value);
            FolderBreadcrumbItems = new ObservableCollection<FolderBreadcrumbItem>(gold.Select(i => new FolderBreadcrumbItem(i.Key, i.Value)));

            FolderBreadcrumbItems.ForEach(i => i.HasNext = FolderBreadcrumbItems.IndexOf(i) < FolderBreadcrumbItems.Count - 1);
        }

        /// <summary>
        /// Recursively marks every prefetched task under the given ids as ignored, descending into
        /// any id that is a known folder.
        /// </summary>
        private void IgnoreExistingTasks(List<Guid> childs)
        {
            foreach (var child in childs)
            {
                var folder = m_privateTaskGroups.Find(x => x.Guid == child);
                if (folder != null)
                {
                    IgnoreExistingTasks(new List<Guid>(folder.Children));
                }

                var task = m_privateTasks.Find(x => x.Guid == child);
                // Find returns null for ids that are not tasks, so only real prefetched tasks are
                // added.
                if (m_privateTasks.Contains(task))
                {
                    m_ignoredTasks.Add(child);
                }
            }
        }

        /// <summary>
        /// Collects prefetched tasks that are direct children of the open folder; subfolder ids
        /// find no task and are skipped.
        /// </summary>
        private void AddExistingTasks(List<Guid> currentFolderChilds)
        {
            foreach(var child in currentFolderChilds)
            {
                var task =  m_privateTasks.Find(x => child == x.Guid);
                if(task != null)
                {
                    m_existingTasks.Add(task);
                }
            }
        }

        /// <summary>
        /// Splits the background result into tasks and folders, then rebuilds the UI collections on
        /// the Dispatcher because the callback may not run on the UI thread.
        /// </summary>
        void OnLoadPrivateTasksCompleted(IAsyncResult ar)
        {
            var privateTasks = EndGetPrivateTasks(ar);
            var privateTaskGroups = EndGetPrivateTaskGroups(ar);
            var pageService = Workspace.Services.Get<Synergis.Common.Interfaces.Services.IPageService>();

            Action finishLoading = () =>
                {
                    Tasks.Clear();
                    // Old items are unregistered before AllTasks is cleared, so no stale
                    // registrations remain.
                    UnregisterTasks(AllTasks.ToList());
                    AllTasks.Clear();
                    CreateBackButton(CurrentFolderGuid);

                    if (privateTasks != null)
                    {
                        // Every prefetched task with a descriptor goes into AllTasks, but only
                        // those returned by the scan are shown in Tasks.
                        foreach (var task in m_privateTasks)
                        {
                            var taskTypeSubtype = task.TaskSubType != Guid.Empty ? task.TaskSubType : task.TaskType;
                            var taskDescriptor = Synergis.Windows.Data.Tasks.TaskProvider.GetTaskDescriptor(taskTypeSubtype);
                            var privateTask = privateTasks.Find(x => x.Item1.Guid == task.Guid);

                            if (taskDescriptor != null)
                            {
                                var item = new UserTaskItem(Workspace, pageService, task, taskDescriptor.Thumbnail);
                                if (privateTask != null)
                                {
                                    Tasks.Add(item);
                                }
                                AllTasks.Add(item);
                            }
                        }

                        // Folders follow the same rule: all go into AllTasks, only those at the
                        // open level go into Tasks.
                        foreach (var taskGroups in m_privateTaskGroups)
                        {
                            var item = new Sections.SavedTasks.UserFolderItem(
                                this.Workspace, taskGroups.Name, taskGroups.Guid,
                                this, Sentinel.Resources.ImageProvider.GetImageSource((Sentinel.Common.Enumerations.Images.LargeImage)53)
                                );

                            var folder = privateTaskGroups.Find(x => x.Item1.Guid == taskGroups.Guid);
                            if (folder != null)
                            {
                                Tasks.Add(item);
                            }

                            AllTasks.Add(item);
                        }
                    }
                    // Registers the full set under the private-tasks group, so tasks outside the
                    // open folder stay known to the home service.
                    RegisterTasks(AllTasks.ToList(), Sentinel.Resources.TLanguage.GetString(4904),
                        HomeGroupPriorities.PrivateTasks);

                    if (HomeService != null)
                    {
                        HomeService.Refresh();
                        // The stored sort preference is applied after the refresh, without
                        // persisting it again.
                        IsSortedByType = HomeService.RetrieveSortedByPrivate();
                        ApplySort(false);
                    }
                };
            Dispatcher.BeginInvoke(finishLoading);
        }

        /// <summary>
        /// Extracts the task entries from the scan result; an unexpected IAsyncResult type yields
        /// an empty list, never null.
        /// </summary>
        List<Tuple<Synergis.Common.Interfaces.DatastoreProxy.Entities.IUserTask, Guid>> EndGetPrivateTasks(IAsyncResult ar)
        {
            var privateTasks = new List<Tuple<Synergis.Common.Interfaces.DatastoreProxy.Entities.IUserTask, Guid>>();

            if (ar is AsyncResult<List<Tuple<object, Guid>>> result)
            {
                foreach (var item in result.Result)
                {
                    if (item.Item1 is Synergis.Common.Interfaces.DatastoreProxy.Entities.IUserTask asUserTask)
                    {
                        privateTasks.Add(new Tuple<Synergis.Common.Interfaces.DatastoreProxy.Entities.IUserTask, Guid>(asUserTask, item.Item2));
                    }
                }
            }
            return privateTasks;
        }

        /// <summary>
        /// Extracts the folder entries; each pair's Guid is the folder's own id, and an unexpected
        /// result type yields an empty list.
        /// </summary>
        List<Tuple<Platform.Interfaces.Home.IFolderItem, Guid>> EndGetPrivateTaskGroups(IAsyncResult ar)
        {
            var globalGoupsTmp = new List<Tuple<Platform.Interfaces.Home.IFolderItem, Guid>>();
            if (ar is AsyncResult<List<Tuple<object, Guid>>> result)
            {
                foreach (var item in result.Result)
                {
                    if (item.Item1 is Platform.Interfaces.Home.IFolderItem asUserFolder)
                    {
                        globalGoupsTmp.Add(new Tuple<Platform.Interfaces.Home.IFolderItem, Guid>(asUserFolder, item.Item2));
                    }
                }
            }
            return globalGoupsTmp;
        }
    }
}
