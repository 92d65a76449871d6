using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Platform.Interfaces.Home;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// Base of the home page's item buttons: a button that shows one home item (its DataContext) and runs it when
    /// clicked. It takes the workspace of the task section or home page that holds it when it is loaded.
    /// </summary>
    public class HomeItemButtonBase : Button
    {
        public static readonly DependencyProperty HomeItemTypeProperty = DependencyProperty.Register("HomeItemType", typeof(HomeItemType), typeof(HomeItemButtonBase));

        public HomeItemButtonBase()
        {
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Gets or sets the type of the item that the button shows.
        /// </summary>
        public HomeItemType HomeItemType
        {
            get { return (HomeItemType)GetValue(HomeItemTypeProperty); }
            set { SetValue(HomeItemTypeProperty, value); }
        }

        /// <summary>
        /// Gets the workspace that the button was initialized with.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Initializes the button with its workspace.
        /// </summary>
        public virtual void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            Workspace = (IWorkspace)workspace;
        }

        /// <summary>
        /// Brings the favorites commands of the context menu up to date before it shows.
        /// </summary>
        protected void OnContextMenuOpened(object sender, RoutedEventArgs e)
        {
            if (Workspace != null && Workspace.CommandManager != null)
            {
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.AddTaskToFavorites, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.RemoveTaskFromFavorites, null);
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            var homeItem = DataContext as IHomeItem;
            if (homeItem != null)
            {
                homeItem.Execute();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Workspace != null)
            {
                return;
            }
            for (DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(this); parent != null; parent = System.Windows.Media.VisualTreeHelper.GetParent(parent))
            {
                var section = parent as ExistingTask;
                if (section != null && section.Workspace != null)
                {
                    Initialize(section.Workspace);
                    return;
                }
                var homePage = parent as HomePage;
                if (homePage != null && homePage.Workspace != null)
                {
                    Initialize(homePage.Workspace);
                    return;
                }
            }
        }
    }
}
