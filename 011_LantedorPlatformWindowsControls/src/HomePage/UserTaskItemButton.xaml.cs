/*
 * Home page button for a saved user task or folder, with Rename, Move and Delete commands plus
 * favourites menu items. Initialize creates the scope helper, copies the item's home item type,
 * wires the favourites menu items and sets the type image. The CanExecute handlers and UpdateImage
 * rely on that helper, so Initialize must run before they fire. Permissions depend on whether the
 * item's HomeId is in private scope, whether the context is a folder, and on global or per-entity
 * privileges. Each Executed handler opens a dialog before acting on the item.
 */
using Lantedor.Platform.Windows.Controls.HomePage.Sections.SavedTasks;
using Lantedor.Platform.Windows.Controls.Rename;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Input;
using Lantedor.Workspace;
using Lantedor.Platform.Windows.Controls.HomePage.Resources;
using UserHomeItem = Lantedor.Platform.Windows.Controls.HomePage.Sections.SavedTasks.UserHomeItem;
using Lantedor.Platform.Interfaces.Home;
using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;

    #region User Task Item Button

    /// <summary>
    /// UserTaskItemButton class
    /// </summary>
    public partial class UserTaskItemButton : HomeItemButtonBase
    {
        /// <summary>
        /// Static routed commands shared by every instance; the CanExecute and Executed handlers
        /// below decide, per button, whether each command runs and what it does.
        /// </summary>
        public static RoutedCommand Rename = new RoutedCommand("Rename", typeof(UserTaskItemButton));
        public static RoutedCommand Move = new RoutedCommand("Move", typeof(UserTaskItemButton));
        public static RoutedCommand Delete = new RoutedCommand("Delete", typeof(UserTaskItemButton));

        #region member variables

        /// <summary>
        /// Assigned only in Initialize, from the workspace; used to find whether an item's HomeId
        /// is in private scope.
        /// </summary>
        private UserTaskHelper m_taskHelper;

        /// <summary>
        /// Defaults to 48.0 when not set.
        /// </summary>
        public static readonly DependencyProperty OverlaySizeProperty =
                        DependencyProperty.Register("OverlaySize",
                                                     typeof(double),
                                                     typeof(UserTaskItemButton),
                                                     new PropertyMetadata(48.0));

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the size of the overlay image.
        /// </summary>
        /// <value>The size of the overlay.</value>
        public double OverlaySize
        {
            get { return (double)GetValue(OverlaySizeProperty); }
            set { SetValue(OverlaySizeProperty, value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UserTaskItemButton"/> class.
        /// </summary>
        public UserTaskItemButton()
        {
            InitializeComponent();
            // The type image is refreshed whenever the bound item changes, not only at Initialize.
            DataContextChanged += OnDataContextChanged;
        }

        #endregion

        #region handlers

        /// <summary>
        /// Method called when the datacontext of this control changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateImage();
        }

        /// <summary>
        /// Method called when the user wants to see if the delete command can be executed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandDeleteTask_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts as allowed and is cleared by the first failing branch; the branches are
            // exclusive, so at most one privilege check runs.
            var hasRightToRename = true;
            var userTaskItem = DataContext as UserHomeItem;

            // No item, no workspace, or a disconnected workspace disables delete.
            if (userTaskItem == null || Workspace == null || !Workspace.IsConnected)
            {
                hasRightToRename = false;
            }
            else if (m_taskHelper.GetScope(userTaskItem.HomeId) == UserTaskScope.Private)
            {
                // Private-scope items need only the global ManagePrivateTasks privilege.
                if (!Workspace.Privileges.HasPrivilege(Privilege.ManagePrivateTasks))
                {
                    hasRightToRename = false;
                }
            }
            else if (!Workspace.Privileges.HasPrivilege(userTaskItem.EntityGuid, Privilege.DeletePublicTasks) && !(this.DataContext is UserFolderItem))
            {
                // A public item that isn't a folder needs DeletePublicTasks on its own entity
                // Guid.
                hasRightToRename = false;
            }
            else if (!Workspace.Privileges.HasPrivilege(Privilege.DeletePublicTasks) && (this.DataContext is UserFolderItem))
            {
                // A public folder needs the global DeletePublicTasks privilege instead.
                hasRightToRename = false;
            }

            e.CanExecute = hasRightToRename;
            // Marked handled so the query doesn't route further up the element tree.
            e.Handled = true;
        }

        /// <summary>
        /// Method called when the user wants to see if the rename command can be executed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandRenameTask_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts as denied and stays false unless an item is bound and the workspace is
            // connected.
            var hasRightToRename = false;
            var userTaskItem = DataContext as UserHomeItem;

            if (userTaskItem != null && Workspace != null && Workspace.IsConnected)
            {
                if (m_taskHelper.GetScope(userTaskItem.HomeId) == UserTaskScope.Private)
                {
                    // Private items need the global ManagePrivateTasks privilege, public folders
                    // need global ModifyUserTasks, and public tasks need ModifyUserTasks on the
                    // item's entity Guid.
                    hasRightToRename = Workspace.Privileges.HasPrivilege(Privilege.ManagePrivateTasks);
                }
                else if (this.DataContext is UserFolderItem)
                {
                    hasRightToRename = Workspace.Privileges.HasPrivilege(Privilege.ModifyUserTasks);
                }
                else
                {
                    hasRightToRename = Workspace.Privileges.HasPrivilege(userTaskItem.EntityGuid, Privilege.ModifyUserTasks);
                }
            }

            e.CanExecute = hasRightToRename;
            e.Handled = true;
        }

        /// <summary>
        /// Method called when the user wants to see if the move command can be executed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandMoveTask_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same rules as rename: moving and renaming need the same privileges in each scope.
            var hasRightToRename = false;
            var userTaskItem = DataContext as UserHomeItem;

            if (userTaskItem != null && Workspace != null && Workspace.IsConnected)
            {
                if (m_taskHelper.GetScope(userTaskItem.HomeId) == UserTaskScope.Private)
                {
                    hasRightToRename = Workspace.Privileges.HasPrivilege(Privilege.ManagePrivateTasks);
                }
                else if (this.DataContext is UserFolderItem)
                {
                    hasRightToRename = Workspace.Privileges.HasPrivilege(Privilege.ModifyUserTasks);
                }
                else
                {
                    hasRightToRename = Workspace.Privileges.HasPrivilege(userTaskItem.EntityGuid, Privilege.ModifyUserTasks);
                }
            }

            e.CanExecute = hasRightToRename;
            e.Handled = true;
        }

        /// <summary>
        /// Method called when the user deletes the task.
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="e">Event data</param>
        private void OnCommandTaskDeleteTask_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // With no bound item, the handler returns early and leaves the event unhandled.
            var userTaskItem = DataContext as UserHomeItem;
            if (userTaskItem == null)
                return;

            EmoMessageBoxResult emmb;

            // Public tasks and other items get different confirmation text; both dialogs use the
            // same two button captions.
            if (userTaskItem.HomeItemType == HomeItemType.PublicTask)
            {
                emmb = EmoMessageBox.Show(
                    TLanguage.GetString(3849),
                    String.Empty,
                    TLanguage.GetString(1007),
                    TLanguage.GetString(1967),
                    EmoMessageBoxImage.Question,
                    EmoMessageBoxInput.Button2, 
                    owner: null);
            }
            else
            {
                emmb = EmoMessageBox.Show(
                    TLanguage.GetString(13495),
                    String.Empty,
                    TLanguage.GetString(1007),
                    TLanguage.GetString(1967),
                    EmoMessageBoxImage.Question,
                    EmoMessageBoxInput.Button2, 
                    owner: null);
            }

            // Delete is called only when the first button was chosen, and an error box appears
            // only if Delete then returns false; choosing the other button shows nothing further.
            if ((emmb.Input == EmoMessageBoxInput.Button1) && (!userTaskItem.Delete()))
            {
                EmoMessageBox.Show(
                    TLanguage.GetString(3769),
                    String.Empty,
                    TLanguage.GetString(25),
                    EmoMessageBoxImage.Error, 
                    owner: null);
            }

            // Set whether or not the user confirmed, so the command stops routing once the dialog
            // has been shown.
            e.Handled = true;
        }

        /// <summary>
        /// Method called when the user renames the task.
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="e">Event data</param>
        private void OnCommandTaskRenameTask_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var userTaskItem = DataContext as UserHomeItem;

            if (userTaskItem == null)
                return;

            // The dialog opens with the item's current name and is disposed by the using block
            // after it closes.
            using (var renameWindow = new RenameWindow
            {
                LabelText = TLanguage.GetString(1446),
                NameText = userTaskItem.Name,
                ActionText = TLanguage.GetString(187)
            })
            {
                renameWindow.Initialize(Workspace);
                // The dialog is owned by the active monitor's window.
                renameWindow.Owner = Workspace.ActiveMonitor.Window;
                var response = renameWindow.ShowDialog();

                // ShowDialog returns bool?, so only an explicit true counts, and an unchanged name
                // skips the rename call.
                if (response == true && renameWindow.NameText != userTaskItem.Name)
                {
                    userTaskItem.Rename(renameWindow.NameText);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Method called when the user moves the task.
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="e">Event data</param>
        private void OnCommandTaskMoveTask_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var userTaskItem = DataContext as UserHomeItem;
            if (userTaskItem == null)
                return;

            using (var moveWindow = new MoveWindow())
            {
                // Without a home service, no dialog is shown and nothing is moved.
                var homeService = Workspace.Services.Get<IHomeService>();
                if (homeService != null)
                {
                    // The first argument is the negation of the home service's public-task flag;
                    // the item's type, sub-type and HomeId tell the dialog what is being moved.
                    moveWindow.Initialize(Workspace, !homeService.IsPublicTaskActive, userTaskItem.TaskType, userTaskItem.TaskSubType, userTaskItem.HomeId);
                    moveWindow.Owner = Workspace.ActiveMonitor.Window;
                    var response = moveWindow.ShowDialog();

                    if (response == true)
                    {
                        // The item is moved to the chosen destination id, with the home service's
                        // current folder id passed alongside.
                        userTaskItem.Move(moveWindow.SelectedItem.Id, homeService.CurrentFolderId);
                    }
                }
            }
            e.Handled = true;
        }

        #endregion

        #region methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize(IWorkspace workspace)
        {
            // The base call must run first, so Workspace is set before the helper is created and
            // the menu items are initialized with it.
            base.Initialize(workspace);

            m_taskHelper = new UserTaskHelper(Workspace);

            var item = DataContext as UserHomeItem;
            if (item != null)
            {
                // The button's HomeItemType is copied from the item; UpdateImage checks it to
                // decide whether to set an image.
                HomeItemType = item.HomeItemType;

                // Items of type Task have the m_cmUserTaskItem menu collapsed; other types keep it
                // visible.
                if (item.HomeItemType == HomeItemType.Task)
                {
                    m_cmUserTaskItem.Visibility = System.Windows.Visibility.Collapsed;
                }
            }

            m_addTaskToFavoritesMenuItem.Initialize(Workspace);
            // Each favourites menu item takes the bound item as its command parameter but this
            // control as its DataContext, so its bindings resolve against the button's own
            // properties.
            m_addTaskToFavoritesMenuItem.Parameter = DataContext;
            m_addTaskToFavoritesMenuItem.DataContext = this;

            m_removeTaskFromFavoritesMenuItem.Initialize(Workspace);
            m_removeTaskFromFavoritesMenuItem.Parameter = DataContext;
            m_removeTaskFromFavoritesMenuItem.DataContext = this;

            m_favoritesSeparators.DataContext = this;

            // Runs again now that Workspace and the helper are set, since an earlier call from
            // DataContextChanged may have fired before Initialize.
            UpdateImage();
        }

        private void UpdateImage()
        {
            var item = this.DataContext as UserHomeItem;
            // Only public-task buttons with a connected workspace get an image; otherwise the
            // current image source is left as is. For example, a PublicTask item whose HomeId is
            // in private scope shows the PrivateTask large image.
            if (item != null && Workspace != null && Workspace.IsConnected && HomeItemType == HomeItemType.PublicTask)
            {
                if (m_taskHelper.GetScope(item.HomeId) == UserTaskScope.Private)
                {
                    m_imageTaskType.Source = ImageProvider.GetImageSource(Images.LargeImage.PrivateTask);
                }
                else
                {
                    m_imageTaskType.Source = ImageProvider.GetImageSource(Images.LargeImage.PublicTask);
                }
            }
        }
        #endregion
    }
    #endregion
}
