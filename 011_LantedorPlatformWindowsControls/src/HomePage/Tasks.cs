using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Windows.Data.Application;
using Lantedor.Workspace.Tasks;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// The Tasks section of the home page: the kinds of task that the workspace offers (its task extensions), by
    /// category, with the favorite and the recently used items. Clicking a kind of task opens a new task of that kind;
    /// clicking a sub-category shows its tasks until <see cref="Reset"/>.
    /// </summary>
    public class Tasks : UserControl, IDisposable
    {
        private readonly TextBlock m_title = new TextBlock { FontSize = 16, Margin = new Thickness(0, 0, 0, 8) };
        private readonly ItemsControl m_taskExtensions = new ItemsControl();
        private readonly Button m_backButton = new Button { HorizontalAlignment = HorizontalAlignment.Left, Visibility = Visibility.Collapsed };
        private readonly RootTaskExtensionTemplateSelector m_rootTemplateSelector = new RootTaskExtensionTemplateSelector();
        private readonly TaskExtensionTemplateSelector m_templateSelector = new TaskExtensionTemplateSelector();

        public Tasks()
        {
            Resources["TaskExtensionTemplateSelector"] = m_templateSelector;
            m_backButton.Click += (sender, e) => Reset();

            var homeItems = new StackPanel();
            homeItems.Children.Add(CreateHomeItemsList("FavoritesItems"));
            homeItems.Children.Add(CreateHomeItemsList("RecentlyUsedItems"));
            var root = new DockPanel { Margin = new Thickness(12) };
            DockPanel.SetDock(m_title, Dock.Top);
            DockPanel.SetDock(m_backButton, Dock.Top);
            DockPanel.SetDock(homeItems, Dock.Right);
            root.Children.Add(m_title);
            root.Children.Add(m_backButton);
            root.Children.Add(homeItems);
            root.Children.Add(new ScrollViewer { Content = m_taskExtensions, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = root;

            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnTaskExtensionClick));
        }

        /// <summary>
        /// Gets the workspace whose task extensions the section shows.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Shows the task extensions of the workspace.
        /// </summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace, ApplicationData data)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            Workspace = (IWorkspace)workspace;
            m_title.Text = data != null ? data.ShortTitle : string.Empty;
            Reset();
        }

        /// <summary>
        /// Goes back to the categories of the root task extension.
        /// </summary>
        public void Reset()
        {
            m_backButton.Visibility = Visibility.Collapsed;
            m_backButton.Content = null;
            m_taskExtensions.ItemTemplateSelector = m_rootTemplateSelector;
            m_taskExtensions.ItemsSource = Workspace != null ? GetChildren(Workspace.TaskExtensions) : null;
        }

        public void Dispose()
        {
            RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnTaskExtensionClick));
            m_taskExtensions.ItemsSource = null;
        }

        private static IEnumerable GetChildren(ITaskExtension task)
        {
            var taskExtension = task as TaskExtension;
            return taskExtension != null ? taskExtension.Children : null;
        }

        private ItemsControl CreateHomeItemsList(string homePageProperty)
        {
            var list = new ItemsControl { ItemTemplateSelector = new HomeItemTemplateSelector(), Margin = new Thickness(12, 0, 0, 12) };
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(homePageProperty) { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(HomePage), 1) });
            return list;
        }

        private void OnTaskExtensionClick(object sender, RoutedEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            var task = element != null ? element.DataContext as ITaskExtension : null;
            if (task == null || Workspace == null)
            {
                return;
            }
            e.Handled = true;

            if (task.HasChildren)
            {
                m_backButton.Content = task.Name;
                m_backButton.Visibility = Visibility.Visible;
                m_taskExtensions.ItemTemplateSelector = m_templateSelector;
                m_taskExtensions.ItemsSource = GetChildren(task);
                return;
            }

            if (!task.CanExecute)
            {
                return;
            }

            var taskExtension = task as TaskExtension;
            if (task.Execute(taskExtension != null && taskExtension.DefaultTaskName != null ? taskExtension.DefaultTaskName : task.Name))
            {
                var homeService = Workspace.Services.Get<IHomeService>();
                if (homeService != null)
                {
                    homeService.AddRecentlyUsed(task.Id);
                }

                var monitorWindow = Workspace.ActiveMonitor != null ? Workspace.ActiveMonitor.Window as MonitorWindowBase : null;
                if (monitorWindow != null)
                {
                    monitorWindow.HideHomePage();
                }
            }
        }
    }
}
