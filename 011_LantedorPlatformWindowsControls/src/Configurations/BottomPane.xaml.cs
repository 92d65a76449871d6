using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Pages;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// Interaction logic for BottomPane.xaml
    /// </summary>
    public sealed partial class BottomPane : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BottomPane"/> class.
        /// </summary>
        public BottomPane()
        {
            InitializeComponent();
        }

        #region IDisposable Members

        /// <summary>
        /// Releases the resources used by this widget.
        /// </summary>
        public void Dispose()
        {
            if (m_commonTasks != null)
            {
                m_commonTasks.Dispose();
                m_commonTasks = null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialize the pane according to the workspace and page
        /// </summary>
        /// <param name="workspace">The workspace</param>
        /// <param name="page">The page to use</param>
        public void Initialize(IWorkspace workspace, IConfigurationPage page)
        {
            m_commonTasks.Initialize(workspace, page);
            m_buttonUndo.Initialize((Lantedor.Workspace.IWorkspace)workspace, WorkspaceCommands.Rollback);
            m_buttonApply.Initialize((Lantedor.Workspace.IWorkspace)workspace, WorkspaceCommands.Commit);
        }

        /// <summary>
        /// Update the common tasks pane
        /// </summary>
        public void UpdateCommonTasks()
        {
            m_commonTasks.UpdateActions();
        }

        #endregion
    }
}
