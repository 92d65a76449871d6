/*
 * Hosts the presenter's viewer in a workspace window, starts a diagnostic when the window is
 * created and closes itself when the user follows an entity link, passing the link on to its own
 * listeners. The viewer's link event is subscribed in the constructor and unsubscribed in Dispose,
 * so those two steps must stay paired.
 */
using System;
using System.Windows;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Diagnostic;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Diagnostics
{
    public partial class EntityDiagnosticDlg
    {
        readonly EntityDiagnostic m_presenter;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDiagnosticDlg"/> class.
        /// </summary>
        /// <param name="presenter">The presenter.</param>
        public EntityDiagnosticDlg(EntityDiagnostic presenter)
        {
            m_presenter = presenter;
            // Subscribed before the viewer is placed in the window; the handler closes this dialog
            // and then re-raises the click.
            m_presenter.Viewer.EntityLinkButtonClicked += OnEntityLinkButtonClicked;
            InitializeComponent();

            FlowDirection = TLanguage.CultureFlowDirection;

            Initialize(presenter.Workspace);

            // Places the presenter's viewer into the ContentPresenter declared in the XAML, which
            // exists only after InitializeComponent has run.
            m_entityDiagnosticCtlContainer.Content = presenter.Viewer;

            m_presenter.RequestDiagnostic();
        }


        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Only an explicit dispose removes the handler, which drops the viewer event's
            // reference to this dialog.
            if (disposing)
                m_presenter.Viewer.EntityLinkButtonClicked -= OnEntityLinkButtonClicked;
        }

        #region Events handler

        /// <summary>
        /// Occurs when the close button is clicked
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnButtonClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region LinkButtonClicked
        /// <summary>
        /// Raises <see cref="EntityLinkButtonClicked"/>.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">Provides data for the <see cref="EntityLinkButtonClicked"/> event</param>
        void OnEntityLinkButtonClicked(object sender, EventArgs<Guid> e)
        {
            //close diagnostic dialog
            Close();

            // Close is called first, then the click is re-raised with the dialog as sender and the
            // same Guid arguments.
            if (EntityLinkButtonClicked != null)
                EntityLinkButtonClicked(this, e);
        }

        /// <summary>
        /// Notify when link button is clicked in viewer
        /// </summary>
        public event EventHandler<EventArgs<Guid>> EntityLinkButtonClicked;

        #endregion

        #endregion


    }
}
