/*
 * Context menu for a taskbar page-list entry that binds its named menu items to one workspace and
 * refreshes their commands when it opens. Assigning Workspace runs the static change callback,
 * which calls OnWorkspaceChanged to pass the new workspace to every menu item through Initialize.
 * OnContextMenuOpened asks that workspace's command manager to invalidate the task commands just
 * before the menu appears. Dispose releases the items and nulls the fields, so it should come
 * after the last non-null Workspace assignment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Workspace;

namespace Lantedor.Platform.Windows.Controls.Taskbar
{
    /// <summary>
    /// Task context menu inside the Taskbar.
    /// </summary>
    public partial class PageListItemContextMenu: ContextMenu, IDisposable
    {
        /// <summary>
        /// Workspace dependency property.
        /// </summary>
        public static readonly DependencyProperty WorkspaceProperty =
            DependencyProperty.Register(nameof(Workspace), typeof(IWorkspace), typeof(PageListItemContextMenu), new PropertyMetadata(null, OnPropertyWorkspaceChanged));

        /// <summary>
        /// Gets or sets the <see cref="IWorkspace"/> this context menu item applies to.
        /// </summary>
        public IWorkspace Workspace
        {
            get
            {
                return (IWorkspace)GetValue(WorkspaceProperty);
            }

            set
            {
                // SetValue is what triggers OnPropertyWorkspaceChanged, and the callback fires
                // only when the stored value actually changes, so assigning the same workspace
                // instance again does not re-initialize the items.
                SetValue(WorkspaceProperty, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the PageListItemContextMenu class.
        /// </summary>
        public PageListItemContextMenu()
        {
            InitializeComponent();
            // The application-wide implicit ContextMenu style is applied explicitly; if the
            // resource is missing or is not a Style, the cast yields null and the default style is
            // used.
            Style = Application.Current.Resources[typeof(ContextMenu)] as Style;
        }

        /// <summary>
        /// Disposes all menu items.
        /// </summary>
        public void Dispose()
        {
            // The field doubles as a disposed flag: after the first call it is null, so a second
            // Dispose does nothing.
            if (m_saveTaskAsMenuItem != null)
            {
                m_saveTaskMenuItem.Dispose();
                m_saveTaskAsMenuItem.Dispose();
                m_saveAllPagesMenuItem.Dispose();
                m_reloadTaskMenuItem.Dispose();
                m_sendTaskMenuItem.Dispose();
                m_sortPagesMenuItem.Dispose();
                m_deleteTaskMenuItem.Dispose();
                m_addTaskToFavoritesMenuItem.Dispose();
                m_removeTaskFromFavoritesMenuItem.Dispose();
                m_renameTaskMenuItem.Dispose();
                m_deleteAllTasksMenuItem.Dispose();
                m_deleteAllOtherTasksMenuItem.Dispose();
                m_saveTileLayoutMenuItem.Dispose();

                // Clearing the references lets the items be collected, but OnWorkspaceChanged uses
                // these fields without null checks, so it must not run after this point.
                m_saveTaskMenuItem = null;
                m_saveTaskAsMenuItem = null;
                m_saveAllPagesMenuItem = null;
                m_reloadTaskMenuItem = null;
                m_sendTaskMenuItem = null;
                m_sortPagesMenuItem = null;
                m_deleteTaskMenuItem = null;
                m_addTaskToFavoritesMenuItem = null;
                m_removeTaskFromFavoritesMenuItem = null;
                m_renameTaskMenuItem = null;
                m_deleteAllTasksMenuItem = null;
                m_deleteAllOtherTasksMenuItem = null;
                m_saveTileLayoutMenuItem = null;
            }
        }

        private static void OnPropertyWorkspaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by every instance, so the sender is cast back to
            // reach the instance whose Workspace changed.
            if (d is PageListItemContextMenu pageListItemContextMenu)
            {
                pageListItemContextMenu.OnWorkspaceChanged();
            }
        }

        private void OnContextMenuOpened(object sender, RoutedEventArgs e)
        {
            // With no workspace or no command manager there is nothing to refresh, and the menu
            // opens with the items' current state.
            if (Workspace != null && Workspace.CommandManager != null)
            {
                // Each command is invalidated with a null argument right before display, so
                // enabled states reflect the workspace as it is when the menu opens.
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.AddTaskToFavorites, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.RemoveTaskFromFavorites, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.RenameTask, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SaveTask, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SaveTaskAs, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ReloadTask, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SendTask, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.DeleteTask, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.DeleteAllTasks, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.DeleteAllOtherTasks, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SaveTileLayout, null);
            }
        }

        	private void OnWorkspaceChanged()
		{
			// A null workspace is ignored rather than passed on, so the items keep whatever
			// workspace they were last initialized with.
			if (Workspace != null)
			{
				// Every menu item receives the same workspace, so all entries act on one shared
				// target.
				m_saveTaskMenuItem.Initialize(Workspace);
				m_saveTaskAsMenuItem.Initialize(Workspace);
				m_reloadTaskMenuItem.Initialize(Workspace);
				m_sendTaskMenuItem.Initialize(Workspace);
				m_saveAllPagesMenuItem.Initialize(Workspace);
				m_sortPagesMenuItem.Initialize(Workspace);
				m_deleteTaskMenuItem.Initialize(Workspace);
				m_addTaskToFavoritesMenuItem.Initialize(Workspace);
				m_removeTaskFromFavoritesMenuItem.Initialize(Workspace);
				m_renameTaskMenuItem.Initialize(Workspace);
				m_deleteAllTasksMenuItem.Initialize(Workspace);
				m_deleteAllOtherTasksMenuItem.Initialize(Workspace);
				m_saveTileLayoutMenuItem.Initialize(Workspace);
			}
		}
    }
}
