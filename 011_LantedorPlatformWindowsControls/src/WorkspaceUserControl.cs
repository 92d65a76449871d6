using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Windows.Controls;
using System;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    public class WorkspaceUserControl : UserControl, IDisposable
    {
        private bool m_isDisposed = false;
        #region Properties
        /// <summary>
        /// Gets a value indicating whether this instance is already initialized.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is already initialized; otherwise, <c>false</c>.
        /// </value>
        public bool IsAlreadyInitialized => Workspace != null || Proxy as IDatastoreProxy != null;

        /// <summary>
        /// Gets the proxy.
        /// </summary>
        /// <value>
        /// The proxy.
        /// </value>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>
        /// The workspace.
        /// </value>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisposed => m_isDisposed;

        /// <summary>
        /// Gets or sets a value indicating whether this workspace contains a modal window that should close if the user is disconnected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this workspace contains a modal window that should close automatically if the user is disconnected; otherwise, <c>false</c>.
        /// </value>
        protected virtual bool AutoCloseOnLoggOff
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the connection handler that triggers the disconnected events.
        /// </summary>
        /// <value>The connection handler.</value>
        protected IDatastoreProxy ConnectionHandler { get; private set; }

        #endregion

        #region Public Functions
        /// <summary>
        /// Releases the subscriptions held by this control.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region Protected Functions

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeToDisconnected();

                UnsubscribeWorkspace();
                Workspace = null;
                UnsubscribeProxy();
                Proxy = null;
                m_isDisposed = true;
            }
        }

        public void Initialize(IDatastoreProxy connectionHandler)
        {
            SubscribeToDisconnected(connectionHandler);
        }

        public virtual void Initialize(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, nameof(workspace));

            if (IsAlreadyInitialized)
            {
                return;
            }

            Workspace = workspace;
            Proxy = workspace.Proxy;

            SubscribeProxy();
            SubscribeWorkspace();
        }

        protected virtual void SubscribeProxy()
        {
            SubscribeToDisconnected(Proxy);
        }

        protected virtual void SubscribeWorkspace()
        {
        }

        protected virtual void UnsubscribeProxy()
        {
            UnsubscribeToDisconnected();
        }

        protected virtual void UnsubscribeWorkspace()
        {
        }


        #endregion


        protected virtual void SubscribeToDisconnected(IDatastoreProxy connectionHandler)
        {
            if (ConnectionHandler != null)
            {
                UnsubscribeToDisconnected();
                ConnectionHandler = null;
            }
        
            ConnectionHandler = connectionHandler;
            if (ConnectionHandler != null)
            {
                ConnectionHandler.LoggedOff += OnDisconnected;
            }
        }

        protected virtual void UnsubscribeToDisconnected()
        {
            if (ConnectionHandler != null)
            {
                ConnectionHandler.LoggedOff -= OnDisconnected;
                ConnectionHandler = null;
            }
        }

        private void OnDisconnected(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOffEventArgs e)
        {
            if (AutoCloseOnLoggOff)
            {
                Modal.Close(this, EmoMessageBoxInput.No);
            }
        }    
    }
}
