using System.Collections.Specialized;
using System.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Notifications;
using Lantedor.Workspace;

namespace Lantedor.Platform.Windows.Controls.Taskbar
{
    /// <summary>
    /// The panel of the taskbar's tray, which lays out the notification indicators of the monitor and joins each one
    /// that is not yet to the workspace, so that it shows while it has something to tell.
    /// </summary>
    public class NotificationsTrayStackPanel : StackPanel
    {
        private IWorkspace m_workspace;

        public NotificationsTrayStackPanel()
        {
            Orientation = Orientation.Horizontal;
        }

        /// <summary>
        /// Initializes the indicators that the tray shows, now and as they are added, with the workspace.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            m_workspace = workspace;
            ItemsControl tray = ItemsControl.GetItemsOwner(this);
            if (tray == null)
            {
                return;
            }
            ((INotifyCollectionChanged)tray.Items).CollectionChanged += OnTrayItemsChanged;
            foreach (object item in tray.Items)
            {
                InitializeIndicator(item);
            }
        }

        private void InitializeIndicator(object item)
        {
            var indicator = item as NotificationTrayBase;
            if (indicator != null && indicator.Workspace == null)
            {
                indicator.Initialize(m_workspace);
            }
        }

        private void OnTrayItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    InitializeIndicator(item);
                }
            }
        }
    }
}
