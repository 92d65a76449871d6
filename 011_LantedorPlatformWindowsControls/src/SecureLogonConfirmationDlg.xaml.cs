namespace Lantedor.Platform.Windows.Controls
{
    using System;
    using System.Windows;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Net.Security;
    using Lantedor.Platform.Windows.Data.Certificates;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Windows.Controls.CustomWindow;

    /// <summary>
    /// Dialog that asks for confirmation before logging on to a server whose certificate is not trusted.
    /// </summary>
    public sealed partial class SecureLogonConfirmationDlg
    {
        /// <summary>
        /// Workspace used to show the certificate details.
        /// </summary>
        private readonly IWorkspace m_workspace;

        /// <summary>
        /// Certificate information of the server.
        /// </summary>
        private readonly CertificateInfo m_info;

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureLogonConfirmationDlg"/> class.
        /// </summary>
        public SecureLogonConfirmationDlg(string serverName, IWorkspace workspace, CertificateInfo cert)
        {
            // Unit tests may pass in null, otherwise cast to IWorkspace
            m_workspace = workspace;
            m_info = cert;
            IsCertificateValid = m_info?.Certificate != null;

            SetDialogMessage(TLanguage.GetString(13502), serverName);
            SetError(cert);

            InitializeComponent();

            FlowDirection = TLanguage.CultureFlowDirection;
        }

        /// <summary>
        /// Gets or sets if continuing with an untrusted server.
        /// </summary>
        public bool Result { get; private set; }

        /// <summary>
        /// Gets or sets part 1 of the message.
        /// </summary>
        public string MessagePart1 { get; private set; }

        /// <summary>
        /// Gets or sets part 2 of the message.
        /// </summary>
        public string MessagePart2 { get; private set; }

        /// <summary>
        /// Gets or sets the server name.
        /// </summary>
        public string ServerName { get; private set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Gets or sets a bool indicating if the cert is valid.
        /// </summary>
        public bool IsCertificateValid { get; private set; }

        #region Events handlers

        /// <summary>
        /// Handles cancel button click event.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">Click event.</param>
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            Result = false;
            Close();
        }

        /// <summary>
        /// Handles continue button click event.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">Click event.</param>
        private void OnButtonContinueClick(object sender, RoutedEventArgs e)
        {
            Result = true;
            Close();
        }

        #endregion Events handlers

        #region Helper Methods

        /// <summary>
        /// Builds a message string to display in the dialog.
        /// </summary>
        /// <param name="dlgMessage">Current dialog message with parameters.</param>
        /// <param name="serverName">Server name.</param>
        private void SetDialogMessage(string dlgMessage, string serverName)
        {
            var dlgMessageSplit = dlgMessage.Split(new[] { "{0}" }, StringSplitOptions.None);

            if (dlgMessageSplit.Length != 2)
            {
                throw new ArgumentException("Error in dialog message");
            }

            MessagePart1 = dlgMessageSplit[0];
            MessagePart2 = dlgMessageSplit[1];
            ServerName = serverName;
        }

        /// <summary>
        /// Sets the error message to be displayed.
        /// </summary>
        /// <param name="cert">Certificate describing the error(s).</param>
        private void SetError(CertificateInfo cert)
        {
            if (cert == null)
            {
                return;
            }

            if (cert.Revoked)
            {
                Error = TLanguage.GetString(13549);
                return;
            }

            if (cert.Expired)
            {
                Error = TLanguage.GetString(13550);
                return;
            }

            if (cert.UntrustedRoot)
            {
                Error = TLanguage.GetString(13551);
                return;
            }

            if (cert.DnsMismatch)
            {
                Error = TLanguage.GetString(13552);
            }
        }

        /// <summary>
        /// Handles view certificate details click event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Click event.</param>
        private void OnViewCertificateDetailsClick(object sender, RoutedEventArgs e)
        {
            if (m_info?.Certificate != null && m_workspace != null)
            {
                CertificateDetailsDisplay.Show(m_info.Certificate, ((Lantedor.Workspace.IWorkspace)m_workspace).ActiveMonitor.Window);
            }
        }

        #endregion Helper Methods
    }
}
