/*
 * Builds the window of a client monitor as one grid, with the page canvas underneath and the home
 * page on top. The home page starts collapsed; showing it sets its section and makes it visible
 * over the canvas, and hiding it collapses it again. Initialize gives the home page the workspace
 * and a ClientApplicationData.
 */
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.HomePage;
using Screen = System.Windows.Forms.Screen;

namespace Lantedor.Platform.Workspace.Client
{
    /// <summary>
    /// The window of a client monitor: the monitor's pages, with the home page over them.
    /// </summary>
    public class ClientMonitorWindow : MonitorWindowBase
    {
        readonly Grid m_canvas = new Grid();
        readonly HomePage m_homePage = new HomePage { Visibility = Visibility.Collapsed };

        public ClientMonitorWindow()
        {
            var content = new Grid();
            content.Children.Add(m_canvas);
            // It is added after the canvas, so the grid draws the home page above it.
            content.Children.Add(m_homePage);
            Content = content;
        }

        /// <summary>
        /// Only Visible counts, so a Hidden home page is reported as not visible.
        /// </summary>
        public override bool IsHomePageVisible => m_homePage.Visibility == Visibility.Visible;

        protected override Grid Canvas => m_canvas;

        public override void Initialize(Lantedor.Workspace.IWorkspace workspace, IMonitor monitor, Screen screen)
        {
            base.Initialize(workspace, monitor, screen);
            m_homePage.Initialize(workspace, new ClientApplicationData());
        }

        public override void ShowHomePage(HomePageSection section)
        {
            m_homePage.CurrentSection = section;
            m_homePage.Visibility = Visibility.Visible;
        }

        public override void HideHomePage()
        {
            m_homePage.Visibility = Visibility.Collapsed;
        }
    }
}
