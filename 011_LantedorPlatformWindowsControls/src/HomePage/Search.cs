using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Interfaces;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// The Search section of the home page: the home items that match the text searched (the home service's filtered
    /// groups) and the directory's entities whose name holds it. Setting <see cref="Value"/> runs the entity query;
    /// <see cref="EntityQueryCompleted"/> tells when <see cref="Items"/> holds its entities.
    /// </summary>
    public class Search : UserControl, IDisposable
    {
        private readonly ItemsControl m_homeGroups = new ItemsControl();
        private readonly ListBox m_entities = new ListBox();
        private IAsyncResult m_currentQuery;
        private string m_value;

        public Search()
        {
            Items = new ObservableCollection<EntityItem>();
            m_homeGroups.SetResourceReference(ItemsControl.ItemTemplateProperty, "HomeGroupTemplate");
            Resources["HomeItemTemplateSelector"] = new HomeItemTemplateSelector();
            m_entities.SetResourceReference(ItemsControl.ItemTemplateProperty, "EntityItemTemplate");
            m_entities.ItemsSource = Items;
            m_entities.MouseDoubleClick += OnEntityDoubleClick;

            var root = new DockPanel { Margin = new Thickness(12) };
            DockPanel.SetDock(m_homeGroups, Dock.Top);
            root.Children.Add(m_homeGroups);
            root.Children.Add(m_entities);
            Content = root;
        }

        /// <summary>
        /// Raised once the entities whose name holds <see cref="Value"/> are in <see cref="Items"/>.
        /// </summary>
        public event EventHandler EntityQueryCompleted;

        /// <summary>
        /// Gets the entities found for <see cref="Value"/>.
        /// </summary>
        public ObservableCollection<EntityItem> Items { get; private set; }

        /// <summary>
        /// Gets or sets the text searched; setting it searches the directory's entities.
        /// </summary>
        public string Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                LaunchQuery();
            }
        }

        /// <summary>
        /// Gets the workspace the section searches.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Shows the home items of the workspace's home service.
        /// </summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            Workspace = (IWorkspace)workspace;
            var homeService = Workspace.Services.Get<IHomeService>();
            if (homeService != null)
            {
                m_homeGroups.ItemsSource = homeService.FilteredItems;
            }
        }

        public void Dispose()
        {
            m_currentQuery = null;
            m_entities.MouseDoubleClick -= OnEntityDoubleClick;
        }

        private void LaunchQuery()
        {
            Items.Clear();
            m_currentQuery = null;
            if (string.IsNullOrEmpty(m_value) || Workspace == null || Workspace.Proxy == null || !Workspace.Proxy.IsLoggedOn)
            {
                return;
            }

            var query = new EntityPageQuery { Name = m_value, NameSearchMode = StringSearchMode.Contains };
            m_currentQuery = Workspace.Proxy.EntityManager.BeginEntityQuery(query, ar => Dispatcher.BeginInvoke(new Action(() => OnEntityQueryCompleted(ar))), null);
        }

        private void OnEntityQueryCompleted(IAsyncResult asyncResult)
        {
            WFEntityQueryResult result = Workspace.Proxy.EntityManager.EndEntityQuery(asyncResult);
            if (asyncResult != m_currentQuery)
            {
                return;
            }

            if (result != null && result.Successful)
            {
                foreach (Guid entity in result.Results)
                {
                    Items.Add(new EntityItem(Workspace.Proxy, entity));
                }
            }
            EntityQueryCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void OnEntityDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var entityItem = m_entities.SelectedItem as EntityItem;
            var configurationService = Workspace != null ? Workspace.Services.Get<IConfigurationService>() : null;
            if (entityItem != null && configurationService != null && configurationService.DisplayEntity(entityItem.Guid))
            {
                var monitorWindow = Workspace.ActiveMonitor != null ? Workspace.ActiveMonitor.Window as MonitorWindowBase : null;
                if (monitorWindow != null)
                {
                    monitorWindow.HideHomePage();
                }
            }
        }
    }
}
