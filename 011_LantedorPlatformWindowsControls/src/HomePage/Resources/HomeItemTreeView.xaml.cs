using Lantedor.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Platform.Interfaces.Home;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.XmlBusinessObjects.User;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.HomePage.Resources
{
    /// <summary>
    /// Interaction logic for HomeItemTreeView.xaml
    /// </summary>
    public partial class HomeItemTreeView : UserControl
    {
        /// <summary>
        /// Dependency property used to federate the folders to display.
        /// </summary>
        public static readonly DependencyProperty DisplayedFoldersProperty = DependencyProperty.Register("DisplayedFolders", typeof(ObservableCollection<IUserHomeItem>), typeof(HomeItemTreeView));

        /// <summary>
        /// Gets or sets a boolean value indicating if the selected item is valid
        /// </summary>
        public static readonly DependencyProperty IsSelectionValidProperty = DependencyProperty.Register("IsSelectionValid", typeof(bool), typeof(HomeItemTreeView), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the selected item in the treeview
        /// </summary>
        public static readonly DependencyProperty SelectedTreeViewItemProperty = DependencyProperty.Register("SelectedTreeViewItem", typeof(UserHomeItem), typeof(HomeItemTreeView));

        /// <summary>
        /// Gets or sets the propertie bool indicating if the users task are display
        /// </summary>
        public static readonly DependencyProperty ShowUserTaskProperty = DependencyProperty.Register("ShowUserTask", typeof(bool), typeof(HomeItemTreeView), new PropertyMetadata(false));

        private readonly List<IUserTask> m_privateTasks = new List<IUserTask>();

        private Guid InitialItemToModify;

        //Global list, used to keep all the new created tasks.
        private List<Guid> m_createdTasks = new List<Guid>();

        //Global list, reset every call.
        private List<Guid> m_disabledDestination = new List<Guid>();

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeItemTreeView" /> class.
        /// </summary>
        public HomeItemTreeView()
        {
            DisplayedFolders = new ObservableCollection<IUserHomeItem>();
            InitializeComponent();
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> routedPropertyChangedEventArgs)
        {
            var item = m_tvTaskGroups.SelectedItem as UserHomeItem;
            if (item != null)
            {
                SelectedTreeViewItem = item;
                IsSelectionValid = !m_disabledDestination.Contains(item.Id);
            }
        }

        /// <summary>
        /// Gets or sets the DisplayedFolder to print in the interface.
        /// </summary>
        public ObservableCollection<IUserHomeItem> DisplayedFolders
        {
            get { return (ObservableCollection<IUserHomeItem>)GetValue(DisplayedFoldersProperty); }
            set { SetValue(DisplayedFoldersProperty, value); }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating if the selected item is valid
        /// </summary>
        public bool IsSelectionValid
        {
            get { return (bool)GetValue(IsSelectionValidProperty); }
            set { SetValue(IsSelectionValidProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected item in the treeview
        /// </summary>
        public UserHomeItem SelectedTreeViewItem
        {
            get { return (UserHomeItem)GetValue(SelectedTreeViewItemProperty); }
            set { SetValue(SelectedTreeViewItemProperty, value); }
        }

        /// <summary>
        /// Gets or sets the propertie bool indicating if the users task are display
        /// </summary>
        public bool ShowUserTask
        {
            get { return (bool)GetValue(ShowUserTaskProperty); }
            set { SetValue(ShowUserTaskProperty, value); }
        }

        /// <summary>
        /// The sub type of the taks to be displayed
        /// </summary>
        private Guid TaskSubType { get; set; }

        /// <summary>
        /// Property use to fill the list of current Private Task
        /// </summary>
        private bool IsPrivateTaskActive { get; set; }

        /// <summary>
        /// List containing all the current task groups
        /// </summary>
        private List<IFolderItem> UserTaskGroups { get; set; }

        /// <summary>
        /// The type of the taks to be displayed
        /// </summary>
        private Guid TaskType { get; set; }

        /// <summary>
        /// UserTaskHelper use to get all the current public task
        /// </summary>
        private UserTaskHelper TaskHelper { get; set; }

        //Current Workspace
        private IWorkspace Workspace { get; set; }

        /// <summary>
        /// Initialize the treeview to filling it with good data
        /// </summary>
        /// <param name="workspace">An IWorkspace used to acces the current workspace</param>
        /// <param name="isPrivateTaskActive">Has to be true when the table is filled with Private Task</param>
        /// <param name="taskType">The type of task that we need to display</param>
        /// <param name="taskSubType">The sub type of task use to filter the task group,can be Guid.Empty</param>
        /// <param name="itemToModify">The Task or TaskGroup that the user want to move (will be used to remove invalide destination from TreeBiew</param>
        public void Initialize(IWorkspace workspace, bool isPrivateTaskActive, Guid taskType, Guid taskSubType, Guid itemToModify)
        {
            DisplayedFolders.Clear();

            m_disabledDestination = new List<Guid>();

            //Set all current
            Workspace = workspace;
            IsPrivateTaskActive = isPrivateTaskActive;
            TaskType = taskType;
            TaskSubType = taskSubType;
            InitialItemToModify = itemToModify;

            TaskHelper = new UserTaskHelper(Workspace);
            m_createdTasks.Clear();

            m_privateTasks.Clear();

            var userLayout = workspace.Proxy.EntityManager.CurrentUser.XmlLayouts;

            var layout = UserLayouts.Deserialize(userLayout);
            lock (m_privateTasks)
            {
                foreach (var task in layout.PrivateTasks)
                {
                    m_privateTasks.Add(task);
                }
            }
            var homeService = Workspace.Services.Get<IHomeService>();
            if (homeService != null)
            {
                homeService.BuildPrivateTreeViewHierarchy();
                UserTaskGroups = isPrivateTaskActive ? homeService.PrivateTaskGroup : homeService.PublicTaskGroup;
                AddDisabledDestinations(itemToModify.ObjectToList());

                var rootFolder = UserHomeItem.CreateRoot(); // create the folder use to encapsulate the treeview

                //Extract all the data (for each main folder)
                foreach (var tasksGroup in UserTaskGroups)
                {
                    if (tasksGroup.Parent == Guid.Empty)
                    {  // only the parent in than treeView
                        var listUserItems = GetChildOfChild(tasksGroup);
                        rootFolder.Children.Add(new UserHomeItem(tasksGroup, listUserItems));
                    }
                }

                if (ShowUserTask) //We need to show to users task, so we get the list of all the task of specified type
                {
                    if (IsPrivateTaskActive) // we need to take the private task into account.
                    {
                        foreach (IUserTask privatetask in m_privateTasks) //all available private task
                        {
                            if (taskType == privatetask.TaskType
                                && taskSubType == privatetask.TaskSubType
                                && !m_createdTasks.Contains(privatetask.Guid))
                            {
                                var privateUserHomeTask = new UserHomeItem(rootFolder.Id, privatetask);
                                rootFolder.Children.Add(privateUserHomeTask);
                            }
                        }
                    }
                    else //Get the public task only
                    {
                        var publicTasks = TaskHelper.GetPublicTasks();

                        foreach (var guid in publicTasks)
                        {
                            if (!m_createdTasks.Contains(guid))
                            {
                                var entity = workspace.Proxy.EntityManager.GetEntity<IBOUserTask>(guid);
                                if (entity != null && workspace.Privileges.HasPrivilege(guid, EntityAccessLevel.Read) && taskType == entity.TaskType && taskSubType == entity.TaskSubType)
                                {
                                    rootFolder.Children.Add(new UserHomeItem(rootFolder.Id, entity));
                                }
                            }
                        }
                    }
                }

                DisplayedFolders.Add(rootFolder);
            }
        }

        /// <summary>
        /// A Recursif method used to check all the user item and all is children to now allow the user to paste it in an invalid destination. So the child will not appear .
        /// </summary>
        /// <param name="homeItems"></param>
        private void AddDisabledDestinations(List<Guid> homeItems)
        {
            foreach (var homeItem in homeItems)
            {
                IFolderItem id = UserTaskGroups.Find(x => x.Guid == homeItem);
                if (id != null)
                {
                    AddDisabledDestinations(id.Children);
                    m_disabledDestination.Add(id.Guid);
                }
            }
        }

        /// <summary>
        /// Add a child to all the folder corresponding to the parent Guid.
        /// </summary>
        /// <param name="parent">The guid of the folder that is the parent of the task to be created.</param>
        /// <param name="guid">The guid of the task that need to be created</param>
        /// <returns></returns>
        private List<UserHomeItem> AddChildItem(Guid parent, Guid guid)
        {
            var resultItemList = new List<UserHomeItem>();

            foreach (var tasksGroup in UserTaskGroups) // the child guid is a task group, add it and all its children
            {
                if (guid == tasksGroup.Guid)
                {
                    resultItemList.AddRange(AddItems(parent, tasksGroup));
                }
            }

            if (ShowUserTask)
            {
                if (IsPrivateTaskActive) // need to be add in private task group
                {
                    foreach (IUserTask privatetask in m_privateTasks)
                    {
                        if (guid == privatetask.Guid && TaskType == privatetask.TaskType && TaskSubType == privatetask.TaskSubType)
                        {
                            resultItemList.Add(new UserHomeItem(parent, privatetask));
                            m_createdTasks.Add(privatetask.Guid);
                        }
                    }
                }
                else // Take the public task
                {
                    var publicTasks = TaskHelper.GetPublicTasks();
                    foreach (var publicTask in publicTasks)
                    {
                        var entity = Workspace.Proxy.EntityManager.GetEntity<IBOUserTask>(publicTask);
                        if (entity != null && Workspace.Privileges.HasPrivilege(publicTask, EntityAccessLevel.Read) && TaskType == entity.TaskType && TaskSubType == entity.TaskSubType && publicTask == guid)
                        {
                            var item = new UserHomeItem(parent, entity);
                            resultItemList.Add(item);
                            m_createdTasks.Add(item.Id);
                        }
                    }
                }
            }


            return resultItemList;
        }

        /// <summary>
        /// Recursif call to add all the child to the given parent folder
        /// </summary>
        /// <param name="folder">Item that is parent of the new item</param>
        /// <param name="children">Child to add in the Folder or one of his child</param>
        /// <returns></returns>
        private List<UserHomeItem> AddItems(Guid folder, IFolderItem children)
        {
            var resultItemList = new List<UserHomeItem>();

            var item = new UserHomeItem(folder, children);
            resultItemList.Add(item);
            if (children.Children.Count > 0)
            {
                item.Children.AddRange(GetChildOfChild(children)); //will go get all the children.
            }
            return resultItemList;
        }

        /// <summary>
        /// Return an home item from the tree view
        /// </summary>
        public IUserHomeItem GetItem(Guid itemId)
        {
            if (DisplayedFolders[0].Id == itemId)
            {
                return DisplayedFolders[0];
            }

            var list = GetChildOfChild(DisplayedFolders[0]);

            return list.FirstOrDefault(item => item.Id == itemId);
        }

        /// <summary>
        /// Return All item under a specific item.
        /// </summary>
        public List<IUserHomeItem> GetChildOfChild(IUserHomeItem userTaskGroup)
        {
            var listItem = new List<IUserHomeItem>();
            foreach (var item in userTaskGroup.Children)
            {
                if (item.HomeItemType == HomeItemType.UserFolder)
                {
                    listItem.AddRange(GetChildOfChild(item));
                }
                listItem.Add(item);
            }
            return listItem;
        }

        /// <summary>
        /// Recursif call to get the entire child of the parameter
        /// </summary>
        /// <param name="userTaskGroup">the item that we need the child</param>
        /// <returns></returns>
        private List<UserHomeItem> GetChildOfChild(IFolderItem userTaskGroup)
        {
            var listItem = new List<UserHomeItem>();
            foreach (var item in userTaskGroup.Children)
            {
                listItem.AddRange(AddChildItem(userTaskGroup.Guid, item));
            }

            return listItem;
        }
    }
}
