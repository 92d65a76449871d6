using System;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A window that lives while its connection does: when the connection handler given to Initialize logs off, the
    /// window closes.
    /// </summary>
    public class OnlineWindow : Window, IDisposable
    {
        private bool m_isDisposed;

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        public bool IsDisposed => m_isDisposed;

        /// <summary>
        /// Gets or sets a value indicating whether the window closes when the user is disconnected.
        /// </summary>
        protected virtual bool AutoCloseOnLoggOff
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the connection handler that triggers the disconnected events.
        /// </summary>
        protected IDatastoreProxy ConnectionHandler { get; private set; }

        public void Initialize(IDatastoreProxy connectionHandler)
        {
            SubscribeToDisconnected(connectionHandler);
        }

        /// <summary>
        /// Releases the subscriptions held by this window.
        /// </summary>
        public void Dispose()
        {
            if (!m_isDisposed)
            {
                Dispose(true);
                m_isDisposed = true;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeToDisconnected();
            }
        }

        protected virtual void SubscribeToDisconnected(IDatastoreProxy connectionHandler)
        {
            UnsubscribeToDisconnected();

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

        private void OnDisconnected(object sender, LoggedOffEventArgs e)
        {
            if (AutoCloseOnLoggOff)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (IsLoaded)
                    {
                        Close();
                    }
                }));
            }
        }
    }
}
