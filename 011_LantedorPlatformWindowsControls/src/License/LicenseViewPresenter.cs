/*
 * A presenter that holds the current license text and its validation key (Challenge), decrypts and
 * rates the license, and exposes the result as dependency properties for binding. InitializeView
 * must run first. It builds LicenseSections: the overview page, then each options page with
 * supported licenses or a busted limit, then the certificates page if it has supported licenses,
 * and the purchase order page last. It also subscribes to page events that later add or remove
 * sections. License text from a string, a file or the clipboard all goes through SetLicense.
 * SetLicense decrypts the text and calls UpdateLicense, which sets validity and status text and
 * forwards the info to every page presenter. ValidateLicense then warns for each non-valid state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.License;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Common.License;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.License;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Presenter for <see cref="LicenseView"/>.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicenseViewPresenter : DependencyObject
    {
        #region Fields

        /// <summary>
        /// Ordered sections bound by the view; the overview stays first and insertions keep the
        /// purchase order page last.
        /// </summary>
        private ObservableCollection<UserControlContainer> m_licenseSections = new ObservableCollection<UserControlContainer>();

        /// <summary>
        /// Maps each options page presenter, and the certificates presenter, to its container. This
        /// lets a change event find the container whether or not it is shown. The overview and
        /// purchase order pages are not mapped and are never removed.
        /// </summary>
        private readonly Dictionary<LicensePagePresenter, UserControlContainer> m_controlAccessorHandle = new Dictionary<LicensePagePresenter, UserControlContainer>();
        /// <summary>
        /// When false, UpdateLicense rates any non-null license info as Valid without asking
        /// TLicenseMgr.
        /// </summary>
        private bool m_isValidationRequired;
        /// <summary>
        /// The raw text last passed to SetLicense, kept even if decrypting it failed.
        /// </summary>
        private string m_license;

        /// <summary>
        /// <see cref="ManipulationControlsVisibility"/>
        /// </summary>
        public static readonly DependencyProperty ManipulationControlsVisibilityProperty = DependencyProperty.Register(nameof(ManipulationControlsVisibility), typeof(Visibility), typeof(LicenseViewPresenter), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// <see cref="LicenseStatusValue"/>
        /// </summary>
        public static readonly DependencyProperty LicenseStatusValueProperty = DependencyProperty.Register(nameof(LicenseStatusValue), typeof(string), typeof(LicenseViewPresenter), new PropertyMetadata(string.Empty));

        /// <summary>
        /// <see cref="LicenseValidityValue"/>
        /// </summary>
        public static readonly DependencyProperty LicenseValidityValueProperty = DependencyProperty.Register(nameof(LicenseValidityValue), typeof(LicenseValidity), typeof(LicenseViewPresenter), new PropertyMetadata(default(LicenseValidity)));

        #endregion

        #region Public Events

        /// <summary>
        /// License that as changed occurred
        /// </summary>
        public event EventHandler LicenseChanged;

        /// <summary>
        /// ValidationKey changed occurred
        /// </summary>
        public event EventHandler ValidationKeyChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the license sections to display.
        /// </summary>
        public ObservableCollection<UserControlContainer> LicenseSections
        {
            get { return m_licenseSections; }
        }

        /// <summary>
        /// Gets the parent view.
        /// </summary>
        public ICompositeLicenceView View { get; private set; }

        /// <summary>
        /// Gets or sets the challenge.
        /// </summary>
        /// <value>The challenge.</value>
        public string Challenge { get; set; }

        /// <summary>
        /// Gets the current license.
        /// </summary>
        public string License
        {
            get { return m_license; }
        }

        /// <summary>
        /// Collapsed by default; Initialize(string, string) makes it Visible and
        /// Initialize(ITLicenseInfo) collapses it.
        /// </summary>
        public Visibility ManipulationControlsVisibility
        {
            get { return (Visibility)GetValue(ManipulationControlsVisibilityProperty); }
            set { SetValue(ManipulationControlsVisibilityProperty, value); }
        }

        /// <summary>
        /// Localized text chosen by SetLicenseStatus from LicenseValidityValue; empty when no
        /// branch matches.
        /// </summary>
        public string LicenseStatusValue
        {
            get { return (string)GetValue(LicenseStatusValueProperty); }
            set { SetValue(LicenseStatusValueProperty, value); }
        }

        /// <summary>
        /// Set by UpdateLicense and possibly lowered from Valid to Invalid in SetLicenseStatus;
        /// ValidateLicense reads it.
        /// </summary>
        public LicenseValidity LicenseValidityValue
        {
            get { return (LicenseValidity)GetValue(LicenseValidityValueProperty); }
            set { SetValue(LicenseValidityValueProperty, value); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseViewPresenter()
        {
            // Validation stays off until Initialize(string, string) turns it on.
            m_isValidationRequired = false;
        }

        /// <summary>
        /// Copies the validation key.
        /// </summary>
        public void CopyValidationKey()
        {
            try
            {
                // Clipboard.SetText throws for a null Challenge as well as when the clipboard is
                // busy; both cases end in the catch below.
                Clipboard.SetText(Challenge);
            }
            catch (Exception e)
            {
                // The full exception goes to the debug console for support, while the user sees a
                // generic localized warning.
                TelnetDebugConsole.TraceError(e.ToString());
                EmoMessageBox.Show(TLanguage.GetString(3282),
                                    string.Empty,
                                    TLanguage.GetString(19),
                                    EmoMessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Gets the encrypted challenge.
        /// </summary>
        /// <returns></returns>
        public string GetEncryptedChallenge()
        {
            // Generates a challenge that include SID and HASH.
            return TChallengeMgr.GetEncryptedChallenge();
        }

        /// <summary>
        /// Initializes the view.
        /// </summary>
        /// <param name="view">The view.</param>
        public void InitializeView(ICompositeLicenceView view)
        {
            // View is stored even when null. UpdateLicense, UpdateLicenseUsage and
            // SetLicenseStatus use it without a null check, so they need this to have been called
            // with a real view.
            View = view;

            if (View != null)
            {
                UserControlContainer container = null;
                // The overview page is always the first section and is never mapped, so no event
                // can remove it.
                container = new UserControlContainer(View.LicenseOverviewPage);
                LicenseSections.Add(container);

                List<OptionsLicensePage> licensePageList = GetOptionsLicensePages();

                foreach (OptionsLicensePage licensePage in licensePageList)
                {
                    container = new UserControlContainer(licensePage);
                    // Mapped even when hidden, so a later list or limit change can find the
                    // container and show it.
                    m_controlAccessorHandle[licensePage.Presenter] = container;

                    // Example: a page whose presenter has no supported licenses and no busted
                    // limit is mapped but not displayed.
                    if (licensePage.Presenter.IsContainingSupportedLicenses || licensePage.Presenter.IsLicenseLimitBusted)
                    {
                        LicenseSections.Add(container);
                    }

                    // List changes add or remove this page's container; limit changes run
                    // UpdateView over all options pages.
                    licensePage.Presenter.LicenseListChanged += OnLicenseListCollectionChanged;
                    licensePage.Presenter.LicenseLimitBustedChanged += OnLicenseLimitBustedChanged;
                }

                container = new UserControlContainer(View.LicenseCertificatesPage);
                // The certificates page is mapped for later events, but is shown only for
                // supported licenses; the busted-limit flag is not checked for it.
                m_controlAccessorHandle[View.LicenseCertificatesPage.Presenter] = container;

                if (View.LicenseCertificatesPage.Presenter.IsContainingSupportedLicenses)
                {
                    LicenseSections.Add(container);
                }

                container = new UserControlContainer(View.LicensePurchaseOrderPage);
                // Added last and never mapped; OnLicenseListCollectionChanged inserts before the
                // last element, so this page stays at the end.
                LicenseSections.Add(container);

                // Certificate usage changes use the same handler; because this presenter is not an
                // OptionsLicensePagePresenter, only IsContainingSupportedLicenses decides.
                View.LicenseCertificatesPage.Presenter.LicenseSdkCertificateUsageInfosChanged += OnLicenseListCollectionChanged;
            }
        }

        /// <summary>
        /// Initializes the specified license.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <param name="validationKey">If the validation key is missing or wrong, a new <see cref="Challenge"/> is generate.</param>
        public void Initialize(string license, string validationKey)
        {
            // Validation is switched on before LoadLicense, so the UpdateLicense call inside it
            // checks the license with TLicenseMgr.
            m_isValidationRequired = true;
            ManipulationControlsVisibility = Visibility.Visible;
            LoadLicense(license, validationKey);
        }

#pragma warning disable DF0138 // Public method is never used
        /// <summary>
        /// Initializes the specified license.
        /// </summary>
        /// <param name="licenseInfo">The license information.</param>
        public void Initialize(ITLicenseInfo licenseInfo)
        {
            // With validation off, any non-null info is shown as Valid; null info still yields
            // NotFound.
            m_isValidationRequired = false;
            ManipulationControlsVisibility = Visibility.Collapsed;
            UpdateLicense(licenseInfo);
        }
#pragma warning restore DF0138 // Public method is never used

        /// <summary>
        /// License limit list has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnLicenseListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Events from senders that are not LicensePagePresenter are ignored.
            var presenter = sender as LicensePagePresenter;

            if (presenter != null)
            {
                bool hasLicense;

                var optionsLicensePagePresenter = presenter as OptionsLicensePagePresenter;
                if (optionsLicensePagePresenter != null)
                {
                    hasLicense = optionsLicensePagePresenter.IsContainingSupportedLicenses || optionsLicensePagePresenter.IsLicenseLimitBusted;
                }
                else
                {
                    hasLicense = presenter.IsContainingSupportedLicenses;
                }

                // The indexer throws for an unmapped presenter; every presenter subscribed in
                // InitializeView was mapped there first.
                var container = m_controlAccessorHandle[presenter];

                // The Contains checks prevent a duplicate insert and a removal of a container that
                // is not shown.
                var shouldRemoveContainer = !hasLicense && LicenseSections.Contains(container);
                var shouldAddContainer = hasLicense && !LicenseSections.Contains(m_controlAccessorHandle[presenter]);

                if (shouldRemoveContainer)
                {
                    LicenseSections.Remove(container);
                }
                else if (shouldAddContainer)
                {
                    // Inserting at Count - 1 keeps the purchase order page last. Example:
                    // [Overview, Omnicast, PurchaseOrder] has Count 3, so the page goes in at
                    // index 2, giving [Overview, Omnicast, New, PurchaseOrder]. With Count 0 or 1
                    // it is appended.
                    if (LicenseSections.Count > 1)
                    {
                        LicenseSections.Insert(LicenseSections.Count - 1, container);
                    }
                    else
                    {
                        LicenseSections.Add(container);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the license.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <param name="validationKey">The validation key.</param>
        public void LoadLicense(string license, string validationKey)
        {
            // Errors are not shown here. If decryption fails, UpdateLicense is skipped and
            // LicenseValidityValue keeps its previous value for the ValidateLicense call at the
            // end.
            SetLicense(license, false);

            // Validate encrypted challenge
            if (string.IsNullOrEmpty(validationKey) == true || !ValidateChallenge(validationKey))
            {
                // We couldn't validate the challenge key. Create new one.
                Challenge = GetEncryptedChallenge();
                // Raised only when a new challenge replaces the supplied key, so an owner can
                // store it; the null check covers having no subscribers.
                if (ValidationKeyChanged != null)
                {
                    ValidationKeyChanged(this, EventArgs.Empty);
                }
            }
            else
            {
                // The supplied key is kept as-is once it decrypts and its SID contains this
                // machine's SID.
                Challenge = validationKey;
            }

            // Shows a warning box when the resulting validity is NotFound, Invalid or
            // ValidationKey.
            ValidateLicense(true);
        }

        /// <summary>
        /// Opens the license.
        /// </summary>
        public void OpenLicense()
        {
            // The Windows Forms dialog is disposed by the using block after ShowDialog returns.
            using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                openFileDialog.CheckFileExists = true;
                openFileDialog.Multiselect = false;
                openFileDialog.DefaultExt = "*.lic";
                openFileDialog.Filter = "License|*.lic";
                openFileDialog.FileName = "license.lic";
                openFileDialog.InitialDirectory = null;
                System.Windows.Forms.DialogResult result = openFileDialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // With CheckFileExists set, the dialog only returns OK for an existing file;
                    // the contents then go through SetLicense with errors displayed.
                    LoadLicenseFromFile(openFileDialog.FileName);
                    ValidateLicense(true);
                }
                else if (result != System.Windows.Forms.DialogResult.Cancel)
                {
                    // Any result other than OK or Cancel is logged and shown as a warning; Cancel
                    // does nothing.
                    TelnetDebugConsole.TraceError(TLanguage.GetString(419));

                    EmoMessageBox.Show(TLanguage.GetString(419),
                                        string.Empty,
                                TLanguage.GetString(19),
                                EmoMessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Pastes the license in the clipboard.
        /// </summary>
        public void PasteLicense()
        {
            // Stays null when reading the clipboard fails, so the empty check below skips loading.
            string clipboard = null;
            try
            {
                clipboard = Clipboard.GetText();
            }
            catch (Exception e)
            {
                TelnetDebugConsole.TraceError(e.ToString());
                EmoMessageBox.Show(TLanguage.GetString(3283),
                                    string.Empty,
                                    TLanguage.GetString(19),
                                    EmoMessageBoxImage.Warning);
            }

            if (string.IsNullOrEmpty(clipboard) == false)
            {
                // Undecryptable text shows a warning and returns false, raising no event.
                // m_license still holds the pasted text and validity is unchanged.
                if (SetLicense(clipboard, true))
                {
                    ValidateLicense(true);
                    // Raised only after the pasted text decrypted and UpdateLicense completed.
                    LicenseChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Helps a user to save a validation key.
        /// </summary>
        public void SaveValidationKey()
        {
            using (var saveFileDialog = new System.Windows.Forms.SaveFileDialog())
            {
                saveFileDialog.DefaultExt = "*.vk";
                saveFileDialog.Filter = "Validation Key|*.vk";
                saveFileDialog.FileName = "ValidationKey.vk";
                saveFileDialog.InitialDirectory = null;
                System.Windows.Forms.DialogResult result = saveFileDialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // File.CreateText writes UTF-8 and overwrites an existing file; validity is
                    // re-reported afterwards.
                    SaveChallengeToFile(saveFileDialog.FileName);
                    ValidateLicense(true);
                }
                else if (result != System.Windows.Forms.DialogResult.Cancel)
                {
                    TelnetDebugConsole.TraceError(TLanguage.GetString(420));

                    EmoMessageBox.Show(TLanguage.GetString(420),
                                        string.Empty,
                                    TLanguage.GetString(19),
                                    EmoMessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Updates the current license informations displayed to the user.
        /// </summary>
        /// <param name="licenseInfo">The license information.</param>
        public void UpdateLicense(ITLicenseInfo licenseInfo)
        {
            // A null info sets NotFound and returns early, so the status text and every page keep
            // their previous content.
            if (licenseInfo == null)
            {
#pragma warning disable DF0010 
                LicenseValidityValue = LicenseValidity.NotFound;
#pragma warning restore DF0010
                return;
            }
            else
            {
                if (m_isValidationRequired)
                {
                    // Any result other than the two listed values, in the default branch, is shown
                    // as Valid.
                    switch (TLicenseMgr.IsValid(licenseInfo.ActualLicenseObject))
                    {
                        case LicenseValidationEnum.NotValid:
                            LicenseValidityValue = LicenseValidity.Invalid;
                            break;
                        case LicenseValidationEnum.ChallengeNotValid:
                            LicenseValidityValue = LicenseValidity.ValidationKey;
                            break;
                        default:
                            LicenseValidityValue = LicenseValidity.Valid;
                            break;
                    }
                }
                else
                {
                    LicenseValidityValue = LicenseValidity.Valid;
                }
            }

            // SetLicenseStatus runs before the page presenters below receive the new info, and it
            // reads the overview presenter's ExpirationStatusValue.
            SetLicenseStatus();

            // Every page presenter gets the info, whether or not its section is currently
            // displayed.
            View.LicenseOverviewPage.Presenter.UpdateLicense(licenseInfo);
            View.LicenseSecurityCenterPage.Presenter.UpdateLicense(licenseInfo);
            View.LicenseSynergisPage.Presenter.UpdateLicense(licenseInfo);
            View.LicenseMissionControlPage.Presenter.UpdateLicense(licenseInfo);
            View.LicenseOmnicastPage.Presenter.UpdateLicense(licenseInfo);
            View.LicenseAutoVuPage.Presenter.UpdateLicense(licenseInfo);
            View.LicensePlanManagerPage.Presenter.UpdateLicense(licenseInfo);
            View.LicenseMobilePage.Presenter.UpdateLicense(licenseInfo);
            View.LicenseCertificatesPage.Presenter.UpdateLicense(licenseInfo);
            View.LicensePurchaseOrderPage.Presenter.UpdateLicense(licenseInfo);
        }

        /// <summary>
        /// Updates the license usage.
        /// </summary>
        /// <param name="config">The system configuration.</param>
        public void UpdateLicenseUsage(IBOSystemConfiguration config)
        {
            // Forwards the configuration to all ten page presenters; View must already be set.
            View.LicenseAutoVuPage.Presenter.UpdateLicenseUsage(config);
            View.LicenseOmnicastPage.Presenter.UpdateLicenseUsage(config);
            View.LicenseOverviewPage.Presenter.UpdateLicenseUsage(config);
            View.LicenseSecurityCenterPage.Presenter.UpdateLicenseUsage(config);
            View.LicenseSynergisPage.Presenter.UpdateLicenseUsage(config);
            View.LicenseMissionControlPage.Presenter.UpdateLicenseUsage(config);
            View.LicenseMobilePage.Presenter.UpdateLicenseUsage(config);
            View.LicenseCertificatesPage.Presenter.UpdateLicenseUsage(config);
            View.LicensePurchaseOrderPage.Presenter.UpdateLicenseUsage(config);
            View.LicensePlanManagerPage.Presenter.UpdateLicenseUsage(config);
        }

        #endregion

        #region User Control Container

        /// <summary>
        /// License page container
        /// </summary>
        public class UserControlContainer
        {
            /// <summary>
            /// The parent
            /// </summary>
            public UserControl UserControl { get; private set; }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="userControl">The user control.</param>
            public UserControlContainer(UserControl userControl)
            {
                // The container has no Equals override, so LicenseSections.Contains and Remove
                // compare containers by reference.
                UserControl = userControl;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the license pages for options.
        /// </summary>
        /// <returns></returns>
        private List<OptionsLicensePage> GetOptionsLicensePages()
        {
            // A new list on each call, in a fixed order; this is the order the options sections
            // first appear in InitializeView.
            return new List<OptionsLicensePage>
            {
                View.LicenseOmnicastPage,
                View.LicenseAutoVuPage,
                View.LicenseSecurityCenterPage,
                View.LicenseSynergisPage,
                View.LicenseMissionControlPage,
                View.LicenseMobilePage,
                View.LicensePlanManagerPage
            };
        }

        /// <summary>
        /// Licenses the invalid.
        /// </summary>
        /// <param name="showMessage">If set to <c>true</c> [show message].</param>
        /// <param name="errorMessage">The error message.</param>
        private static void LicenseInvalid(bool showMessage, string errorMessage)
        {
            // When showMessage is false nothing happens; the text is only used for the warning
            // box.
            if (showMessage)
            {
                EmoMessageBox.Show(errorMessage,
                                    string.Empty,
                                TLanguage.GetString(19),
                                EmoMessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Load the license from the specified filename.
        /// </summary>
        /// <param name="filename">The filename.</param>
        private void LoadLicenseFromFile(string filename)
        {
            // File.OpenText reads as UTF-8, honouring a byte-order mark if present; the reader is
            // disposed even if SetLicense throws.
            using (StreamReader streamReader = File.OpenText(filename))
            {
                string license = streamReader.ReadToEnd();

                // Bad contents show a warning; LicenseChanged is raised only when decryption
                // succeeds.
                if (SetLicense(license, true))
                {
                    LicenseChanged(this, EventArgs.Empty);
                }
            }
        }


        /// <summary> 
        /// Save the challenge to the specified file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        private void SaveChallengeToFile(string filename)
        {
            using (StreamWriter streamWriter = File.CreateText(filename))
            {
                // Writes Challenge unchanged; a null Challenge produces an empty file.
                streamWriter.Write(Challenge);
            }
        }

        /// <summary>
        /// Sets the license and tries to decrypt it. If errors occurs, display a message box.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="displayError">If set to <c>true</c> [display error].</param>
        /// <returns>Returns true if the license was decrypted.</returns>
        private bool SetLicense(string value, bool displayError)
        {
            // Stored before decrypting, so License returns the latest text even when it cannot be
            // decrypted.
            m_license = value;
            try
            {
                // Decrypts the text, converts it to the legacy info shape and updates the display.
                // An exception from any of these steps, including the page updates, counts as
                // failure.
                UpdateLicense(TLicenseMgr.DecryptLicense(m_license).AsLegacyLicense());
                return true;
            }
            catch (Exception e)
            {
                // Console Log the error for support.
                TelnetDebugConsole.TraceError(e.ToString());
                if (displayError)
                {
                    EmoMessageBox.Show(TLanguage.GetString(1120),
                                        string.Empty,
                                TLanguage.GetString(19),
                                EmoMessageBoxImage.Warning);
                }
                // On failure, validity and the displayed pages stay as they were.
                return false;
            }
        }

        /// <summary>
        /// Sets the license status.
        /// </summary>
        private void SetLicenseStatus()
        {
            // Cleared first, so a validity matched by none of the branches leaves the status
            // empty.
            LicenseStatusValue = string.Empty;

            if (LicenseValidityValue == LicenseValidity.NotFound)
            {
                LicenseStatusValue = TLanguage.GetString(1121);
            }
            else if (LicenseValidityValue == LicenseValidity.Invalid)
            {
                LicenseStatusValue = TLanguage.GetString(1120);
            }
            else if (LicenseValidityValue == LicenseValidity.ValidationKey)
            {
                LicenseStatusValue = TLanguage.GetString(9144);
            }
            else if (LicenseValidityValue == LicenseValidity.Valid)
            {
                // A DateVersion expiration overrides Valid: the status text changes and validity
                // drops to Invalid, so the following ValidateLicense warns.
                if (View.LicenseOverviewPage.Presenter.ExpirationStatusValue == ExpirationStatus.DateVersion)
                {
                    LicenseStatusValue = TLanguage.GetString(430);
                    LicenseValidityValue = LicenseValidity.Invalid;
                }
                else
                {
                    LicenseStatusValue = TLanguage.GetString(1124);
                }
            }
        }

        /// <summary>
        /// Validates the challenge. Decrypts it to make sure it is valid.
        /// </summary>
        /// <param name="encryptedChallenge">The encrypted challenge.</param>
        /// <returns></returns>
        private static bool ValidateChallenge(string encryptedChallenge)
        {
            try
            {
                // An attempt is made to decrypt the challenge sent.
                TChallengeInfo info = TChallengeMgr.GetDecryptedChallenge(encryptedChallenge);

                // Return False if we are not the machine which generated this challenge
                if (info.SID.Contains(TChallengeMgr.GetSID()) == false)
                {
                    // Contains is a substring test: the key is accepted when its SID text includes
                    // this machine's SID.
                    return false;
                }

                return true;
            }
            catch (System.Security.SecurityException)
            {
                // Security and cryptographic failures mean the key is rejected and regenerated by
                // LoadLicense; other exceptions reach the caller.
                return false;
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return false;
            }
        }

        /// <summary>
        /// Validates the license.
        /// </summary>
        /// <param name="showMessage">if set to <c>true</c> [show message].</param>
        private void ValidateLicense(bool showMessage)
        {
            // Valid, or any other value, shows no message.
            switch (LicenseValidityValue)
            {
                case LicenseValidity.NotFound:
                    LicenseInvalid(showMessage, TLanguage.GetString(418));
                    break;
                case LicenseValidity.Invalid:
                    LicenseInvalid(showMessage, TLanguage.GetString(422));
                    break;
                case LicenseValidity.ValidationKey:
                    LicenseInvalid(showMessage, TLanguage.GetString(9144));
                    break;
            }
        }

        /// <summary>
        /// Refresh the view that display the license usage
        /// </summary>
        private void UpdateView()
        {
            // Without a view there are no pages to check, so nothing changes.
            if (View != null)
            {
                List<OptionsLicensePage> licensePageList = GetOptionsLicensePages();
                UserControlContainer container = null;

                foreach (OptionsLicensePage licensePage in licensePageList)
                {
                    container = null;
                    // Every options presenter was mapped in InitializeView, so this lookup
                    // normally finds the container.
                    if (m_controlAccessorHandle.ContainsKey(licensePage.Presenter))
                    {
                        container = m_controlAccessorHandle[licensePage.Presenter];
                    }

                    // A page with neither supported licenses nor a busted limit loses its section;
                    // removing a container that is not shown has no effect.
                    if (!licensePage.Presenter.IsLicenseLimitBusted && !licensePage.Presenter.IsContainingSupportedLicenses && container != null)
                    {
                        LicenseSections.Remove(container);
                    }
                    else if (licensePage.Presenter.IsContainingSupportedLicenses || licensePage.Presenter.IsLicenseLimitBusted)
                    {
                        if (container == null)
                        {
                            // A container created here is not stored in m_controlAccessorHandle.
                            container = new UserControlContainer(licensePage);
                        }

                        if (!LicenseSections.Contains(container))
                        {
                            // Add appends after every existing section, including the purchase
                            // order page.
                            LicenseSections.Add(container);
                        }
                    }


                }
            }
        }

        /// <summary>
        /// Called when [license limit busted changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{bool}"/> instance containing the event data.</param>
        private void OnLicenseLimitBustedChanged(object sender, EventArgs<bool> e)
        {
            // The boolean payload is ignored; every options page is re-checked against both flags.
            UpdateView();
        }

        #endregion
    }
}
