/*
 * Offers four ways to get a license for a fixed validation key: copy the key to the clipboard,
 * save it to a .vk file, or open a manual or web activation child dialog. The key and the web
 * activation URL are set once in the constructor. When either child dialog returns true, its
 * LicenseDescriptor is copied here, DialogResult is set to true and this dialog closes. A caller
 * should read LicenseDescriptor only after ShowDialog returns true.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.License;
using Lantedor.Windows.Controls;


namespace Lantedor.Platform.Windows.Controls.License.LicenseManagement
{
    public partial class LicenseManagementDlg
    {
        #region Private Fields

        /// <summary>
        /// Passed unchanged to the web activation dialog; it is assigned only in the constructor.
        /// </summary>
        private readonly string m_webActivationUrl;
        /// <summary>
        /// The key that is copied to the clipboard, written to a file and handed to web activation.
        /// </summary>
        private readonly string m_validationKey;

        #endregion

        #region Constructors

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The Object is actually disposed when closing the window.")]
        public LicenseManagementDlg(ILicenseService license, string validationKey, string webActivationUrl)
        {
            InitializeComponent();

            m_webActivationUrl = webActivationUrl;
            m_validationKey = validationKey;
            LicenseService = license;
        }

        #endregion

        #region Public Properties

        public ILicenseService LicenseService { get; private set; }


        #endregion

        #region Public Properties

        /// <summary>
        /// Set only when a child activation dialog reports success; until then it keeps its default
        /// of null.
        /// </summary>
        public string LicenseDescriptor { get; private set; }

        #endregion

        #region Event Handlers

        private void OnCopyValidationKeyToClipboardClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The WPF clipboard throws COMException when it cannot be opened; the copy is then
                // silently skipped.
                Clipboard.SetText(m_validationKey);
            }
            catch (COMException)
            {
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The Object is actually disposed when closing the window.")]
        private void OnManualActivationClick(object sender, RoutedEventArgs e)
        {
            ManualActivationDlg dialog = new ManualActivationDlg(LicenseService);
            dialog.Initialize(Workspace);
            // Only an explicit true counts as success; false or null keeps this dialog open so the
            // user can try another route.
            bool? result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // The descriptor is stored before DialogResult is set, so the caller can read it
                // as soon as ShowDialog returns.
                LicenseDescriptor = dialog.LicenseDescriptor;
                DialogResult = true;
                Close();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "User friendly")]
        private void OnSaveValidationKeyToFileClick(object sender, RoutedEventArgs e)
        {
            using (var saveDialog = new System.Windows.Forms.SaveFileDialog())
            {
                saveDialog.DefaultExt = ".vk";
                saveDialog.Filter = "Validation Key|*.vk";

                System.Windows.Forms.DialogResult result = saveDialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
#pragma warning disable DF0010 // Marks undisposed objects assinged to a field, originated from method invocation.
                        // A default UnicodeEncoding is little-endian UTF-16, and GetBytes adds no
                        // byte-order mark, so a key of n characters writes exactly 2n bytes.
                        var encoding = new UnicodeEncoding();
                        var fileBuffer = encoding.GetBytes(m_validationKey);
                        // SaveFileDialog.OpenFile creates the chosen file or truncates an existing
                        // one.
                        using (var stream = saveDialog.OpenFile())
                        {
                            stream.Write(fileBuffer, 0, fileBuffer.Length);
                            stream.Close();
                        }
#pragma warning restore DF0010 
                    }
                    catch (Exception ex)
                    {
                        // Any encoding or write failure is shown to the user instead of
                        // propagating out of the click handler.
                        EmoMessageBox.ShowException(ex);
                    }
                }
            }
        }

        #region Web Activation

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The Object is actually disposed when closing the window.")]
        private void OnWebActivationClick(object sender, RoutedEventArgs e)
        {
            // Receives the same key and URL; success is handled the same way as manual activation.
            WebActivationDlg dialog = new WebActivationDlg(LicenseService, m_validationKey, m_webActivationUrl);
            dialog.Initialize(Workspace);
            bool? result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                LicenseDescriptor = dialog.LicenseDescriptor;
                DialogResult = true;
                Close();
            }
        }

        #endregion

        #endregion
    }
}
