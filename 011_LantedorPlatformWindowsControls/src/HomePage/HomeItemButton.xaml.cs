using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Lantedor.Workspace;
using System.Windows.Controls.Primitives;
using Lantedor.Synergis.Windows.Controls;
using Lantedor.Platform.Interfaces.Home;
using Lantedor.Platform.Interfaces;
using Lantedor.Workspace.Tasks;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    #region Home Item Button

    /// <summary>
    /// HomeItemButton control class.
    /// </summary>
    public partial class HomeItemButton : HomeItemButtonBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeItemButton"/> class.
        /// </summary>
        public HomeItemButton()
        {
            InitializeComponent();
        }

        #endregion

        #region methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);
            m_addTaskToFavoritesMenuItem.Initialize(Workspace);
            m_addTaskToFavoritesMenuItem.Parameter = DataContext;
            m_removeTaskFromFavoritesMenuItem.Initialize(Workspace);
            m_removeTaskFromFavoritesMenuItem.Parameter = DataContext;
        }

        #endregion

        #region menu handlers

        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // We handle the double click
            // so that favourites do not get executed or dragged when the user double clicks on a favourite.
            e.Handled = true;
        }

        #endregion
    }
    #endregion
}
