/*
 * A dialog where the user supplies license text by typing, pasting from the clipboard or loading a
 * file, then checks it with the license service before closing with a true result.
 * LicenseDescriptor and LicenseFilePath are dependency properties. Every change to the descriptor
 * clears the path, so the path is only kept when the descriptor came from a file. On Activate, the
 * NotValid and ChallengeNotValid states become exceptions, which one catch turns into an error
 * box; any other state accepts the license. The parameterless constructor, hidden from editors,
 * neither stores a service nor loads the XAML.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.License;
using Lantedor.Windows.Controls;


namespace Lantedor.Platform.Windows.Controls.License.LicenseManagement
{
    /// <summary>
    /// Interaction logic for ManualActivationDlg.xaml
    /// </summary>
    public partial class ManualActivationDlg
    {
        #region DependencyProperties

        /// <summary>
        /// Starts as an empty string; OnLicenseDescriptorChanged runs each time the value actually
        /// changes.
        /// </summary>
        public static readonly DependencyProperty LicenseDescriptorProperty = DependencyProperty.Register(nameof(LicenseDescriptor), typeof(string), typeof(ManualActivationDlg), new PropertyMetadata(string.Empty, OnLicenseDescriptorChanged));
        /// <summary>
        /// Path of the file the current descriptor was read from; reset to empty whenever the
        /// descriptor changes.
        /// </summary>
        public static readonly DependencyProperty LicenseFilePathProperty = DependencyProperty.Register(nameof(LicenseFilePath), typeof(string), typeof(ManualActivationDlg), new PropertyMetadata(string.Empty));

        #endregion

        public string LicenseDescriptor
        {
            get { return (string)GetValue(LicenseDescriptorProperty); }
            set { SetValue(LicenseDescriptorProperty, value); }
        }

        public string LicenseFilePath
        {
            get { return (string)GetValue(LicenseFilePathProperty); }
            set { SetValue(LicenseFilePathProperty, value); }
        }

        #region Private Fields

        /// <summary>
        /// Makes the initial focus move happen once. Later focus events, including the one raised
        /// by that move itself, leave focus where it is.
        /// </summary>
        private bool m_isFocusObtaned;
        private readonly ILicenseService m_license;

        #endregion

        #region Constructors

        public ManualActivationDlg(ILicenseService service)
        {
            m_license = service;
            InitializeComponent();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ManualActivationDlg()
        {

        }

        #endregion

        #region DependencyProperties callbacks

        /// <summary>
        /// Called when the license descriptor is changed.
        /// </summary>
        public static void OnLicenseDescriptorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // For any other DependencyObject, `as` yields null and the callback does nothing.
            ManualActivationDlg manualActivationDlg = d as ManualActivationDlg;
            if (manualActivationDlg != null)
            {
                // Any typed or pasted change clears the path, because the text may no longer match
                // the file.
                manualActivationDlg.LicenseFilePath = string.Empty;
            }
        }
        #endregion


        protected override void OnGotFocus(RoutedEventArgs e)
        {
            if (!m_isFocusObtaned)
            {
                m_isFocusObtaned = true;
                // Sends focus to the XAML-named descriptor field the first time the dialog gains
                // focus.
                m_licenseDescriptor.Focus();
            }
        }

        private void OnActivateButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The service rates the current descriptor text; only the two states checked below
                // are rejected.
                LicenseValidationEnum licenseState = m_license.IsLicenseValid(LicenseDescriptor);

                if (licenseState == LicenseValidationEnum.NotValid)
                {
                    // Throwing sends both rejection states into the catch below, which shows the
                    // looked-up localized text.
                    throw new Exception(TLanguage.GetString(1120));
                }
                if (licenseState == LicenseValidationEnum.ChallengeNotValid)
                {
                    throw new Exception(TLanguage.GetString(9144));
                }

                // Any state other than the two rejected ones accepts the license.
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                // The exception message is used as both text and caption; the third argument is a
                // fixed localized string.
                string message = ex.Message;

                string caption = message;
                string stackTrace = TLanguage.GetString(2322);

                EmoMessageBox.Show(message, caption, stackTrace, EmoMessageBoxImage.Error);
            }
        }

        private void OnBrowseForLicenseFile(object sender, RoutedEventArgs e)
        {
            LoadLicenseFromFile();
        }

        private void OnPasteLicenseClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Replaces the descriptor with the clipboard text, which also clears
                // LicenseFilePath. If the clipboard cannot be opened (COMException), the
                // descriptor is left unchanged.
                LicenseDescriptor = Clipboard.GetText();
            }
            catch (COMException)
            {
            }
        }

        #region Private Methodss

        #region Read License from File

        private void LoadLicenseFromFile()
        {
            string licenseFilter = TLanguage.GetString(1133);
            string allFilter = TLanguage.GetString(1999);

            // Lists .lic files first and then all files; the labels come from localized strings
            // and single selection is enforced.
            var openDialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = licenseFilter + " (*.lic)|*.lic|" + allFilter + "|*.*",
                Multiselect = false
            };

            System.Windows.Forms.DialogResult result = openDialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
#pragma warning disable DF0010 // Marks undisposed objects assinged to a field, originated from method invocation.
                    // Disposing the StreamReader also closes this stream; the explicit Close below
                    // repeats that.
                    Stream stream = openDialog.OpenFile();
#pragma warning restore DF0010
                    using (StreamReader streamReader = new StreamReader(stream))
                    {
                        string license = streamReader.ReadToEnd();

                        // The descriptor must be assigned before the path: its change callback
                        // clears LicenseFilePath, so the opposite order would erase the path just
                        // set.
                        LicenseDescriptor = license;
                        LicenseFilePath = openDialog.FileName;
                    }

                    stream.Close();
                }
                catch (Exception)
                {
                    // Any open or read failure shows fixed localized texts; the exception's
                    // details are not shown.
                    string message = TLanguage.GetString(1120);
                    string caption = TLanguage.GetString(422);
                    string stackTrace = TLanguage.GetString(2322);

                    EmoMessageBox.Show(message, caption, stackTrace, EmoMessageBoxImage.Error);
                }
            }
        }
        #endregion

        #endregion
    }
}
