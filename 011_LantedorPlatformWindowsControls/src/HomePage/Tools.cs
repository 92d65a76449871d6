using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Workspace.Commands;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// The Tools section of the home page: a button for each command of the workspace's scope (options, help, change
    /// password...), by priority; a button shows while its command is available and runs it.
    /// </summary>
    public class Tools : UserControl, IDisposable
    {
        private readonly WrapPanel m_tools = new WrapPanel { Margin = new Thickness(12) };
        private readonly List<WorkspaceCommandButton> m_buttons = new List<WorkspaceCommandButton>();

        public Tools()
        {
            Content = new ScrollViewer { Content = m_tools, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// Adds a button for each command of the workspace's scope.
        /// </summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            ClearButtons();
            foreach (IWorkspaceCommand command in workspace.CommandManager.Commands.Values.Where(c => c.Scope == CommandScope.Workspace).OrderBy(c => c.Priority))
            {
                var button = new WorkspaceCommandButton { Margin = new Thickness(4), ToolTip = command.Name };
                button.Initialize(workspace, command.Id);
                m_buttons.Add(button);
                m_tools.Children.Add(button);
            }
        }

        public void Dispose()
        {
            ClearButtons();
        }

        private void ClearButtons()
        {
            foreach (WorkspaceCommandButton button in m_buttons)
            {
                button.Dispose();
            }
            m_buttons.Clear();
            m_tools.Children.Clear();
        }
    }
}
