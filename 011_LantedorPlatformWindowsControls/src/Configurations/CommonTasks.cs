using System;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Synergis.Common.Interfaces.Pages;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// Lists the common tasks (contextual actions of the configuration context) offered for the selection of a configuration page.
    /// </summary>
    public class CommonTasks : ItemsControl, IDisposable
    {
        private IConfigurationPage m_page;
        private IWorkspace m_workspace;

        public void Initialize(IWorkspace workspace, IConfigurationPage page)
        {
            m_workspace = workspace;
            m_page = page;
            m_page.SelectedEntitiesChanged += OnPageSelectedEntitiesChanged;
            UpdateActions();
        }

        /// <summary>
        /// Rebuilds the list of common tasks for the entities selected in the page.
        /// </summary>
        public void UpdateActions()
        {
            Items.Clear();
            var contextualActionService = m_workspace.Services.Get<IContextualActionsService>();
            if (contextualActionService != null)
            {
                var context = new ConfigurationContextualActionContext(this, m_page, m_page.SelectedEntities);
                foreach (var item in contextualActionService.BuildMenuItems(context))
                {
                    Items.Add(item);
                }
            }
        }

        public void Dispose()
        {
            if (m_page != null)
            {
                m_page.SelectedEntitiesChanged -= OnPageSelectedEntitiesChanged;
                m_page = null;
            }
        }

        private void OnPageSelectedEntitiesChanged(object sender, EventArgs e)
        {
            UpdateActions();
        }
    }
}
