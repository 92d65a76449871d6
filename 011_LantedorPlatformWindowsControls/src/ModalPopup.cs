using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Overlay;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Windows.Controls;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Public version of the control.
    /// </summary>
    public class ModalPopup : Lantedor.Windows.Controls.ModalPopup
    {
        /// <summary>
        /// Gets the proxy.
        /// Can be null until Initialize has been class
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        protected IWorkspace Workspace
        {
            get { return base.Workspace as IWorkspace; }
        }

        /// <summary>
        /// Dispose method to cleanup the popup.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeProxy();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Occurs when the Proxy informs us that we are logged off.  We close the popup.
        /// </summary>
        private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            Close();
        }

        #region Protected methods

        /// <summary>
        /// Initializes the popup when the proxy is accessible.
        /// </summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, nameof(workspace));

            base.Initialize(workspace);

            Proxy = Workspace.Proxy;

            if (Owner == null)
                Owner = (Workspace as Lantedor.Workspace.IWorkspace).ActiveMonitor.Window;

            SubscribeProxy();
        }

        /// <summary>
        /// Adds the popup as an adorner on the specified element.
        /// </summary>
        /// <param name="decoratorOwner">the owner</param>
        /// <param name="adornerContentPresenter"></param>
        protected override bool AddToAdornerLayer(UIElement decoratorOwner, AdornerContentPresenter adornerContentPresenter)
        {
            if (decoratorOwner != null)
            {
                OverlayAdornerLayer adornerLayer = OverlayAdornerLayer.GetAdornerLayer(decoratorOwner);
                if (adornerLayer != null)
                {
                    Window window = Window.GetWindow(Owner);
                    MonitorWindowBase m = window as MonitorWindowBase;
                    if (m != null && FlowDirection != FlowDirection.RightToLeft)
                    {
                        Margin = m.GetGlasshMargin();
                    }
                    adornerLayer.Add(adornerContentPresenter, int.MaxValue);
                    return true;
                }
            }
            
            return base.AddToAdornerLayer(decoratorOwner, adornerContentPresenter);
        }

        /// <summary>
        /// Remove the popup as an adorner.
        /// </summary>
        /// <param name="decoratorOwner"></param>
        /// <param name="adornerContentPresenter"></param>
        /// <returns></returns>
        protected override bool RemoveFromAdornerLayer(UIElement decoratorOwner, AdornerContentPresenter adornerContentPresenter)
        {
            if (adornerContentPresenter != null && decoratorOwner != null)
            {
                OverlayAdornerLayer adornerLayer = OverlayAdornerLayer.GetAdornerLayer(decoratorOwner);
                if (adornerLayer != null)
                {
                    adornerLayer.Remove(adornerContentPresenter);
                    return true;
                }
                return base.RemoveFromAdornerLayer(decoratorOwner, adornerContentPresenter);
            }
            return false;
        }

        /// <summary>
        /// Hook-up Proxy logged-off event.
        /// </summary>
        protected void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOff += OnProxyLoggedOff;
            }
        }

        /// <summary>
        /// Unsubscribe the Proxy.
        /// </summary>
        protected void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOff -= OnProxyLoggedOff;
                Proxy = null;
            }
        }
        #endregion
    }
}
