/*
 * Provides an input panel for a remote path with an optional username and a password entered
 * twice, and keeps IsValid and the error-display properties in step with checks made through a
 * server information service. Setting PathInfo copies its values into the text and password boxes
 * and starts validation, and edits in those boxes start validation too. Each request captures a
 * ContextSnapshot on the UI thread and hands it to ScheduleValidation. ScheduleValidation lets at
 * most one validation loop run at a time, and the running loop picks up the newest pending
 * snapshot. The loop's last result is applied on the dispatcher by SetPathInfoState, which
 * publishes a new PathInfo that OnPathInfoChanged recognizes and skips. Initialize supplies the
 * workspace, server and optional role that decide whether remote checks can run at all.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Dialogs;
using Lantedor.Reflection;
using Lantedor.Sentinel.Resources;
using Lantedor.ServiceModel;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Resources;
using Lantedor.Windows.Controls;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Authentication;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser.IO
{
    /// <summary>
    /// Interaction logic for PathInfoBox.xaml
    /// </summary>
    public partial class PathInfoBox
    {
        #region Constants

        /// <summary>
        /// The failure reasons when isNetworkShare is false
        /// </summary>
        public const FailureReason NonNetworkFailureReasons = FailureReason.PathRequired | FailureReason.InvalidPath;
        /// <summary>
        /// BuildErrorMessageId looks for these as substrings in the message of a credential fault.
        /// Each one selects its own message id, and they are checked in the order locked,
        /// deactivated, expired.
        /// </summary>
        public const string AccountDeactivatedCode = "1331";
        public const string AccountLockedCode = "1909";
        public const string PasswordExpiredCode = "1330";

        #endregion

        #region Dependency properties

        /// <summary>
        /// OnBrowseTypeChanged writes this tooltip and BrowserTypeTooltip from BrowseType; for
        /// browse types other than Folders and Files they keep their previous text.
        /// </summary>
        public static readonly DependencyProperty BrowserTypeNetworkTooltipProperty = DependencyProperty.Register("BrowserTypeNetworkTooltip", typeof(string), typeof(PathInfoBox), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty BrowserTypeTooltipProperty = DependencyProperty.Register("BrowserTypeTooltip", typeof(string), typeof(PathInfoBox), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Defaults to Folders. Changing it reruns OnBrowseTypeChanged, and each snapshot records
        /// it to choose between the file check and the folder check.
        /// </summary>
        public static readonly DependencyProperty BrowseTypeProperty = DependencyProperty.Register("BrowseType", typeof(RemoteFileBrowser.BrowserSelectionType), typeof(PathInfoBox), new PropertyMetadata(RemoteFileBrowser.BrowserSelectionType.Folders, OnPropertyBrowseTypeChanged));
        public static readonly DependencyProperty CredentialsErrorMsgProperty = DependencyProperty.Register("CredentialsErrorMsg", typeof(string), typeof(PathInfoBox), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Default true. When false, SetPathInfoState hides username, password and credential
        /// errors and judges IsValid only on the path-related failure flags in
        /// NonNetworkFailureReasons.
        /// </summary>
        public static readonly DependencyProperty IsCredentialsRequiredProperty = DependencyProperty.Register("IsCredentialsRequired", typeof(bool), typeof(PathInfoBox), new PropertyMetadata(true));
        public static readonly DependencyProperty IsCreatePathEnabledProperty = DependencyProperty.Register("IsCreatePathEnabled", typeof(bool), typeof(PathInfoBox));
        public static readonly DependencyProperty IsNetworkPathEnabledProperty = DependencyProperty.Register("IsNetworkPathEnabled", typeof(bool), typeof(PathInfoBox), new PropertyMetadata(false));
        /// <summary>
        /// OnPathInfoChanged first sets this from the incoming PathInfo, where a username or a
        /// non-empty password makes it true. SetPathInfoState later overwrites it from the
        /// validated snapshot, gated by IsCredentialsRequired.
        /// </summary>
        public static readonly DependencyProperty IsNetworkShareProperty = DependencyProperty.Register("IsNetworkShare", typeof(bool), typeof(PathInfoBox), new PropertyMetadata(false));
        /// <summary>
        /// Default true, so MustValidatePath accepts an empty path as valid instead of reporting
        /// PathRequired.
        /// </summary>
        public static readonly DependencyProperty IsPathEmptyAllowedProperty = DependencyProperty.Register("IsPathEmptyAllowed", typeof(bool), typeof(PathInfoBox), new PropertyMetadata(true));
        public static readonly DependencyProperty IsSelectionEnabledProperty = DependencyProperty.Register("IsSelectionEnabled", typeof(bool), typeof(PathInfoBox), new PropertyMetadata(false));
        public static readonly DependencyProperty IsServerAvailableProperty = DependencyProperty.Register("IsServerAvailable", typeof(bool), typeof(PathInfoBox), new PropertyMetadata(false));
        /// <summary>
        /// Set to false each time a validation is scheduled. Only SetPathInfoState can set it back
        /// to true, once the latest snapshot has been validated.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(PathInfoBox), new PropertyMetadata(false));
        public static readonly DependencyProperty PasswordsErrorMsgProperty = DependencyProperty.Register("PasswordsErrorMsg", typeof(string), typeof(PathInfoBox), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty PathErrorMsgProperty = DependencyProperty.Register("PathErrorMsg", typeof(string), typeof(PathInfoBox), new PropertyMetadata(string.Empty));
        /// <summary>
        /// External writes go through OnPathInfoChanged. Writes made by SetPathInfoState carry the
        /// value kept in m_latestPathInfo and are skipped there, so the control does not revalidate
        /// its own output.
        /// </summary>
        public static readonly DependencyProperty PathInfoProperty = DependencyProperty.Register("PathInfo", typeof(PathInfo), typeof(PathInfoBox), new PropertyMetadata(OnPathInfoChanged));
        /// <summary>
        /// The default label string is read from TLanguage once, when this static field is
        /// initialized.
        /// </summary>
        public static readonly DependencyProperty PathLabelProperty = DependencyProperty.Register("PathLabel", typeof(string), typeof(PathInfoBox), new PropertyMetadata(TLanguage.GetString(4397)));
        public static readonly DependencyProperty RemotePathErrorProperty = DependencyProperty.Register("RemotePathError", typeof(string), typeof(PathInfoBox));
        public static readonly DependencyProperty ServerNameProperty = DependencyProperty.Register("ServerName", typeof(string), typeof(PathInfoBox), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ShowCredentialsErrorProperty = DependencyProperty.Register("ShowCredentialsError", typeof(bool), typeof(PathInfoBox), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowPasswordsErrorProperty = DependencyProperty.Register("ShowPasswordsError", typeof(bool), typeof(PathInfoBox), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowPathErrorProperty = DependencyProperty.Register("ShowPathError", typeof(bool), typeof(PathInfoBox), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowUsernameErrorProperty = DependencyProperty.Register("ShowUsernameError", typeof(bool), typeof(PathInfoBox), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowWarningLocalUserOnNetworkPathProperty = DependencyProperty.Register("ShowWarningLocalUserOnNetworkPath", typeof(bool), typeof(PathInfoBox), new PropertyMetadata(false));
        public static readonly DependencyProperty UsernameErrorMsgProperty = DependencyProperty.Register("UsernameErrorMsg", typeof(string), typeof(PathInfoBox), new PropertyMetadata(string.Empty));

        #endregion

        #region Fields

        /// <summary>
        /// Guards m_pendingSnapshot. ScheduleValidation and EvaluateTaskContinuation both take it
        /// before m_validationTaskRunningSyncRoot, so the two locks are always nested in the same
        /// order.
        /// </summary>
        private readonly object m_pendingSnapshotSyncRoot = new object();
        /// <summary>
        /// ValidateWorkItem holds this for its whole validate-and-recheck loop, so two loops never
        /// run their validations at the same time.
        /// </summary>
        private readonly object m_taskSyncRoot = new object();
        /// <summary>
        /// Guards m_validationTaskRunning; it is only ever taken inside m_pendingSnapshotSyncRoot.
        /// </summary>
        private readonly object m_validationTaskRunningSyncRoot = new object();
        private IDatastoreProxy m_datastoreProxy;
        /// <summary>
        /// True once the boxes have been emptied for a newly typed password. False while the boxes
        /// show only the placeholder from SetPasswordBoxesContent, in which case the real secret is
        /// m_password.
        /// </summary>
        private bool m_isPasswordAvailable;
        /// <summary>
        /// Last PathInfo published by SetPathInfoState, which OnPathInfoChanged compares against.
        /// Initialize resets it to null so the next PathInfo is always processed.
        /// </summary>
        private PathInfo m_latestPathInfo;
        /// <summary>
        /// Secret taken by reference from the most recent PathInfo handled in HandlePathInfoChange,
        /// and used in place of the boxes while m_isPasswordAvailable is false. EmptyPasswordBoxes
        /// clears PathInfo.Password, which empties this instance too while both refer to it.
        /// </summary>
        private SecureString m_password = new SecureString();
        /// <summary>
        /// Newest snapshot waiting to be validated. Once set it is never reset to null, so the
        /// worker can compare it with the snapshot it just finished.
        /// </summary>
        private ContextSnapshot m_pendingSnapshot;
        private IServerInformationService m_serverInformationService;
        /// <summary>
        /// True from the moment ScheduleValidation decides to start a loop until
        /// EvaluateTaskContinuation finds nothing new. While it is true, further requests only
        /// replace m_pendingSnapshot.
        /// </summary>
        private bool m_validationTaskRunning;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the asynchronous validation is allowed.
        /// Default value is true.
        /// </summary>
        /// <value><c>true</c> if [allow asynchronous validation]; otherwise, <c>false</c>.</value>
        public bool AllowAsynchronousValidation
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the browse type network tooltip.
        /// </summary>
        /// <value>The browse type network tooltip.</value>
        public string BrowserTypeNetworkTooltip
        {
            get { return (string)GetValue(BrowserTypeNetworkTooltipProperty); }
            set { SetValue(BrowserTypeNetworkTooltipProperty, value); }
        }

        /// <summary>
        /// Gets or sets the browse type tooltip.
        /// </summary>
        /// <value>
        /// The browse type tooltip.
        /// </value>
        public string BrowserTypeTooltip
        {
            get { return (string)GetValue(BrowserTypeTooltipProperty); }
            set { SetValue(BrowserTypeTooltipProperty, value); }
        }

        /// <summary>
        /// Gets or sets the type of the browse.
        /// </summary>
        /// <value>
        /// The type of the browse.
        /// </value>
        public RemoteFileBrowser.BrowserSelectionType BrowseType
        {
            get { return (RemoteFileBrowser.BrowserSelectionType)GetValue(BrowseTypeProperty); }
            set { SetValue(BrowseTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the credentials error MSG.
        /// </summary>
        /// <value>
        /// The credentials error MSG.
        /// </value>
        public string CredentialsErrorMsg
        {
            get { return (string)GetValue(CredentialsErrorMsgProperty); }
            private set { SetValue(CredentialsErrorMsgProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user credentials are required for the provided network path.
        /// Tru by default.
        /// </summary>
        /// <value>
        /// <c>true</c> if [is credentials required]; otherwise, <c>false</c>.
        /// </value>
        public bool IsCredentialsRequired
        {
            get { return (bool)GetValue(IsCredentialsRequiredProperty); }
            set { SetValue(IsCredentialsRequiredProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is create path enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is create path enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsCreatePathEnabled
        {
            get { return (bool)GetValue(IsCreatePathEnabledProperty); }
            set { SetValue(IsCreatePathEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is network path is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is network path is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsNetworkPathEnabled
        {
            get { return (bool)GetValue(IsNetworkPathEnabledProperty); }
            set { SetValue(IsNetworkPathEnabledProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is network share.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is network share; otherwise, <c>false</c>.
        /// </value>
        public bool IsNetworkShare
        {
            get { return (bool)GetValue(IsNetworkShareProperty); }
            private set { SetValue(IsNetworkShareProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an empty path is allowed.
        /// </summary>
        /// <value>
        /// <c>true</c> if an empty path is allowed; otherwise, <c>false</c>.
        /// </value>
        public bool IsPathEmptyAllowed
        {
            get { return (bool)GetValue(IsPathEmptyAllowedProperty); }
            set { SetValue(IsPathEmptyAllowedProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is selection enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is selection enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelectionEnabled
        {
            get { return (bool)GetValue(IsSelectionEnabledProperty); }
            private set { SetValue(IsSelectionEnabledProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is server available.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is server available; otherwise, <c>false</c>.
        /// </value>
        public bool IsServerAvailable
        {
            get { return (bool)GetValue(IsServerAvailableProperty); }
            private set { SetValue(IsServerAvailableProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PathInfoBox"/> is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidProperty, value); }
        }

        /// <summary>
        /// Gets or sets the passwords error MSG.
        /// </summary>
        /// <value>
        /// The passwords error MSG.
        /// </value>
        public string PasswordsErrorMsg
        {
            get { return (string)GetValue(PasswordsErrorMsgProperty); }
            private set { SetValue(PasswordsErrorMsgProperty, value); }
        }

        /// <summary>
        /// Gets or sets the path error MSG.
        /// </summary>
        /// <value>The path error MSG.</value>
        public string PathErrorMsg
        {
            get { return (string)GetValue(PathErrorMsgProperty); }
            private set { SetValue(PathErrorMsgProperty, value); }
        }

        /// <summary>
        /// Gets or sets the the path info.
        /// </summary>
        /// <value>The path info.</value>
        public PathInfo PathInfo
        {
            get { return (PathInfo)GetValue(PathInfoProperty); }
            set { SetValue(PathInfoProperty, value); }
        }

        /// <summary>
        /// Gets or sets the path label.
        /// </summary>
        /// <value>
        /// The path label.
        /// </value>
        public string PathLabel
        {
            get { return (string)GetValue(PathLabelProperty); }
            set { SetValue(PathLabelProperty, value); }
        }

        /// <summary>
        /// Gets the name of the selected server.
        /// </summary>
        /// <value>
        /// The name of the selected server.
        /// </value>
        public string ServerName
        {
            get { return (string)GetValue(ServerNameProperty); }
            private set { SetValue(ServerNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show credentials error message].
        /// </summary>
        /// <value><c>true</c> if [show credentials error message]; otherwise, <c>false</c>.</value>
        public bool ShowCredentialsError
        {
            get { return (bool)GetValue(ShowCredentialsErrorProperty); }
            private set { SetValue(ShowCredentialsErrorProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show passwords error MSG].
        /// </summary>
        /// <value><c>true</c> if [show passwords error MSG]; otherwise, <c>false</c>.</value>
        public bool ShowPasswordsError
        {
            get { return (bool)GetValue(ShowPasswordsErrorProperty); }
            private set { SetValue(ShowPasswordsErrorProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show path error MSG].
        /// </summary>
        /// <value><c>true</c> if [show path error MSG]; otherwise, <c>false</c>.</value>
        public bool ShowPathError
        {
            get { return (bool)GetValue(ShowPathErrorProperty); }
            private set { SetValue(ShowPathErrorProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show username error MSG].
        /// </summary>
        /// <value><c>true</c> if [show username error MSG]; otherwise, <c>false</c>.</value>
        public bool ShowUsernameError
        {
            get { return (bool)GetValue(ShowUsernameErrorProperty); }
            private set { SetValue(ShowUsernameErrorProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show warning message].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show warning message]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowWarningLocalUserOnNetworkPath
        {
            get { return (bool)GetValue(ShowWarningLocalUserOnNetworkPathProperty); }
            private set { SetValue(ShowWarningLocalUserOnNetworkPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the username error MSG.
        /// </summary>
        /// <value>
        /// The username error MSG.
        /// </value>
        public string UsernameErrorMsg
        {
            get { return (string)GetValue(UsernameErrorMsgProperty); }
            private set { SetValue(UsernameErrorMsgProperty, value); }
        }

        #endregion

        #region Constructor

        public PathInfoBox()
        {
            // Only TriggerAsynchronousValidation reads this flag. Turning it off stops validation
            // from edits and PathInfo changes, but TriggerSynchronousValidation still runs.
            AllowAsynchronousValidation = true;
            InitializeComponent();
            // A property-changed callback does not run for a default value, so the Folders
            // tooltips are set here explicitly.
            OnBrowseTypeChanged();
        }

        #endregion

        #region Private methods

        private static void OnPathInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pathInfoBox = d as PathInfoBox;
            // SetPathInfoState assigns m_latestPathInfo to PathInfo. Returning when the new value
            // equals it keeps the control from rewriting the boxes and revalidating its own result
            // over and over.
            if (pathInfoBox.m_latestPathInfo != null && pathInfoBox.m_latestPathInfo.Equals((PathInfo)e.NewValue))
            {
                //New path info same as latest PathInfo
                return;
            }

            // A PathInfo with a username or a non-empty password counts as a network share until
            // validation recomputes this; a null PathInfo gives false.
            pathInfoBox.IsNetworkShare = pathInfoBox.PathInfo != null && (!string.IsNullOrEmpty(pathInfoBox.PathInfo.Username) || pathInfoBox.PathInfo.Password.Length != 0);
            // Errors and IsValid are cleared so results from the previous path do not stay visible
            // while the new one is validated.
            pathInfoBox.ShowPathError = false;
            pathInfoBox.ShowUsernameError = false;
            pathInfoBox.ShowPasswordsError = false;
            pathInfoBox.ShowCredentialsError = false;
            pathInfoBox.IsValid = false;
            pathInfoBox.HandlePathInfoChange();
        }

        private static void OnPropertyBrowseTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pathInfoBox = d as PathInfoBox;
            if (pathInfoBox != null)
            {
                pathInfoBox.OnBrowseTypeChanged();
            }
        }

        private void OnBrowseTypeChanged()
        {
            // Only Folders and Files are handled, and there is no default branch, so any other
            // value changes nothing.
            switch (BrowseType)
            {
                case RemoteFileBrowser.BrowserSelectionType.Folders:

                    {
                        BrowserTypeTooltip = TLanguage.GetString(4308);
                        BrowserTypeNetworkTooltip = TLanguage.GetString(6654);
                        break;
                    }
                case RemoteFileBrowser.BrowserSelectionType.Files:

                    {
                        BrowserTypeTooltip = TLanguage.GetString(4307);
                        BrowserTypeNetworkTooltip = TLanguage.GetString(10158);
                        break;
                    }
            }
        }

        private void OnButtonAddNetworkLocationClicked(object sender, RoutedEventArgs e)
        {
            // Without a server information service from Initialize the remote checks cannot run,
            // so the button does nothing.
            if (m_serverInformationService == null)
            {
                return;
            }

            // The prompt starts with the current path. Setting MaxWidth together with Width fixes
            // the dialog at 500.
            using (var dlg = new AskValueDlg())
            {
                dlg.Initialize(m_datastoreProxy);
                dlg.Width = dlg.MaxWidth = 500;
                dlg.Value = PathInfo.Path;
                dlg.Title = BrowseType == RemoteFileBrowser.BrowserSelectionType.Folders
                   ? TLanguage.GetString(6654)
                   : TLanguage.GetString(10159);
                dlg.Owner = Application.Current.MainWindow;
                // ShowDialog returns a nullable bool, so any result other than true, including
                // null, counts as cancel and leaves PathInfo unchanged.
                if (dlg.ShowDialog() != true)
                {
                    //Cancel button has been selected
                    return;
                }

                var newPath = dlg.Value;

                try
                {
                    switch (BrowseType)
                    {
                        case RemoteFileBrowser.BrowserSelectionType.Folders:

                            {
                                // A folder is accepted only if it exists and the service reports
                                // write access, and each failure shows its own message. On success
                                // PathInfo gets the new path with the same username and password,
                                // and true in the last constructor argument, the slot
                                // SetPathInfoState fills with IsValid.
                                bool directoryExists = m_serverInformationService.DirectoryExists(newPath);

                                if (!directoryExists)
                                {
                                    EmoMessageBox.Show(TLanguage.GetString(6875),
                                                       TLanguage.GetString(6876),
                                                       TLanguage.GetString(2322),
                                                       EmoMessageBoxImage.Error);
                                }
                                else
                                {
                                    if (!m_serverInformationService.HasWriteAccessToDirectory(newPath))
                                    {
                                        EmoMessageBox.Show(TLanguage.GetString(6875),
                                                           TLanguage.GetString(6877),
                                                           TLanguage.GetString(2322),
                                                           EmoMessageBoxImage.Error);
                                    }
                                    else
                                    {
                                        //All good
                                        PathInfo = new PathInfo(newPath, PathInfo.Username, PathInfo.Password, true);
                                    }
                                }

                                break;
                            }
                        case RemoteFileBrowser.BrowserSelectionType.Files:

                            {
                                // A file must already exist. If it does not, the message depends
                                // on whether its parent folder exists and, if it does, whether it
                                // is writable; in every missing-file case PathInfo stays
                                // unchanged.
                                bool fileExists = m_serverInformationService.FileExists(newPath);
                                if (!fileExists)
                                {
                                    // Path.GetDirectoryName can throw on malformed input, and the
                                    // catch below then shows the exception text.
                                    string directoryName = Path.GetDirectoryName(newPath);

                                    if (!m_serverInformationService.DirectoryExists(directoryName))
                                    {
                                        EmoMessageBox.Show(TLanguage.GetString(10161),
                                                           TLanguage.GetString(6876),
                                                           TLanguage.GetString(2322),
                                                           EmoMessageBoxImage.Error);
                                    }
                                    else
                                    {
                                        bool hasWriteAccess = m_serverInformationService.HasWriteAccessToDirectory(directoryName);
                                        // If the folder is writable the missing file gets message
                                        // 10160. Otherwise the write-access message 6877, also
                                        // used for folders, is shown.
                                        int messageIdAdd = hasWriteAccess ? 10160 : 6877;

                                        EmoMessageBox.Show(TLanguage.GetString(10161),
                                                           TLanguage.GetString(messageIdAdd),
                                                           TLanguage.GetString(2322),
                                                           EmoMessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    //All good
                                    PathInfo = new PathInfo(newPath, PathInfo.Username, PathInfo.Password, true);
                                }

                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the service calls or from path handling is shown with its
                    // own message text, under the folder or file title chosen by BrowseType.
                    int messageIdTitle = (BrowseType == RemoteFileBrowser.BrowserSelectionType.Folders) ? 6875 : 10161;
                    EmoMessageBox.Show(TLanguage.GetString(messageIdTitle),
                                       ex.Message,
                                       TLanguage.GetString(2322),
                                       EmoMessageBoxImage.Error);
                }
            }
        }

        private void OnButtonCreatePathClicked(object sender, RoutedEventArgs e)
        {
            if (m_serverInformationService == null)
            {
                return;
            }

            try
            {
                // The password is already internally encrypted. This call will retrieve the internal data from the SecureString (avoid double encrypt, avoid none encrypted copies).
                EncryptedPassword encryptedPassword = PathInfo.Password.ConvertToEncryptedPassword();
                // The directory is created with the typed credentials, and validation then reruns
                // so IsValid reflects the new folder. Any failure, including one from the password
                // conversion above, shows generic message 6643 and skips the revalidation.
                m_serverInformationService.CreateDirectoryFromUser(PathInfo.Path, PathInfo.Username, encryptedPassword.RawPassword);

                //We trigger a verification.
                TriggerAsynchronousValidation();
            }
            catch (Exception)
            {
                EmoMessageBox.Show(TLanguage.GetString(6643), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Error);
            }
        }

        private void OnButtonSelectClick(object sender, RoutedEventArgs e)
        {
            if (m_serverInformationService == null)
            {
                return;
            }

            // Compute the folder to begin with and consider the current path container only if the path is valid
            string folderBeginWith = String.Empty;
            // The browser starts at the current path only when that path is non-empty and not UNC;
            // for file selection it starts at the file's folder. In every other case the start
            // folder is an empty string.
            if (!String.IsNullOrEmpty(PathInfo.Path) && !Win32.PathIsUNC(PathInfo.Path))
            {
                folderBeginWith = (BrowseType == RemoteFileBrowser.BrowserSelectionType.Folders) ? PathInfo.Path : Path.GetDirectoryName(PathInfo.Path);
            }

            // Create dialog with the same user if any is available. Otherwise create anonymously.
            using (var dlg = new RemoteFileBrowser(m_serverInformationService, folderBeginWith, string.Empty))
            {
                dlg.Initialize(m_datastoreProxy);
                dlg.SelectionType = BrowseType;
                dlg.ServerName = ServerName;

                dlg.Owner = Application.Current.MainWindow;
                if (dlg.ShowDialog() == true)
                {
                    // A confirmed selection keeps the username. The password is a copy of what was
                    // typed if the boxes hold a new entry, otherwise the stored m_password
                    // instance, and the new PathInfo goes through OnPathInfoChanged and a new
                    // validation.
                    PathInfo = new PathInfo(dlg.SelectedPath, PathInfo.Username, m_isPasswordAvailable ? this.m_passwordBox.SecurePassword.Copy() : m_password, true);
                }
            }
        }

        private void OnPasswordBoxChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = (PasswordBox)sender;

            // Any change made while the placeholder is showing empties both boxes, so the password
            // has to be typed again; validation then runs on the new state.
            HandlePasswordChange();
            TriggerAsynchronousValidation();
        }

        private void OnPasswordBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Once a new password is being typed, key presses are left alone.
            if (m_isPasswordAvailable)
            {
                return;
            }

            // Keys that move focus or the caret, or only press a modifier, leave the placeholder
            // in place. Any other key pressed while it is showing empties both boxes during the
            // preview, before the box handles the key, so typing starts a new password.
            if (e.Key == Key.Escape
                || e.Key == Key.Tab
                || e.Key == Key.Capital
                || e.Key == Key.Left
                || e.Key == Key.Right
                || e.Key == Key.Up
                || e.Key == Key.Down
                || e.Key == Key.LeftCtrl
                || e.Key == Key.RightCtrl
                || e.Key == Key.LeftAlt
                || e.Key == Key.RightAlt
                || e.Key == Key.LeftShift
                || e.Key == Key.RightShift)
            {
                return;
            }

            EmptyPasswordBoxes();
        }

        private void OnPathChanged(object sender, TextChangedEventArgs e)
        {
            // A path edit changes no other field; it only queues a new validation.
            TriggerAsynchronousValidation();
        }

        private void OnUsernameChanged(object sender, TextChangedEventArgs e)
        {
            // A new username always discards the stored password. Handlers are detached while the
            // boxes are emptied so their PasswordChanged events do not start extra validations on
            // top of the one queued here.
            UnsubscribeEvents();
            EmptyPasswordBoxes();
            TriggerAsynchronousValidation();
            SubscribeEvents();
        }

        /// <summary>
        /// Call this method before using the PathInfoBox to validate credentials.
        /// The PathInfoBox will perform a network authentication for each account used.
        /// As a result, passing the workspace instance will help guarantee that we won't exceed the maxLogon limitations.
        /// </summary>
        /// <param name="workspace">The current context workspace.</param>
        /// <param name="server"> The selected server.</param>
        /// <param name="role"> The current edited role.</param>
        /// <exception cref="ArgumentNullException"> workspace.</exception>
        public void Initialize(IWorkspace workspace,
                               IBOServer server,
                               IBORole role = null)
        {
            // Initialize cannot work without a workspace: it supplies the privileges checked below
            // and the datastore proxy used by the dialogs.
            if (workspace == null)
            {
                throw new ArgumentNullException("workspace", "The workspace has not been specified.");
            }

            // Remote access needs either a privilege on the server entity or
            // DownstreamConfiguration access on the role; either one is enough.
            bool serverOrRoleAccessAllowed = false;

            if (server != null)
            {
                // Check if user privileges are considered
                serverOrRoleAccessAllowed |= workspace.Privileges.HasPrivilege(server.EntityGuid);
                // ServerName is set whenever a server is given, even when the privilege check
                // fails.
                ServerName = server.Name;
            }

            if (role != null)
            {
                serverOrRoleAccessAllowed |= workspace.Privileges.HasPrivilege(role.EntityGuid, Synergis.Common.Enumerations.EntityAccessLevel.DownstreamConfiguration);
            }

            // The service is fetched only when access was granted and a server was given. Without
            // it IsSelectionEnabled is false, and the browse, add and create buttons return at
            // once.
            m_serverInformationService = serverOrRoleAccessAllowed && server != null ? server.GetServerInformationService() : null;
            IsSelectionEnabled = (m_serverInformationService != null);

            m_datastoreProxy = workspace.Proxy;
            // Forgetting the last published PathInfo makes the next assignment be processed even
            // if it equals that value. The boxes are also treated as showing a placeholder from
            // now on.
            m_latestPathInfo = null;
            m_isPasswordAvailable = false;
            // False only when access was granted but no service was obtained. Example: with no
            // server and no role, access is false, so this is true, and TestPathAccessibility
            // still returns early because the service is null.
            IsServerAvailable = !serverOrRoleAccessAllowed || m_serverInformationService != null;
        }

        /// <summary>
        /// Trigger an asynchronous validation based on the current PathInfoBox state.
        /// The PathInfo.IsValid will be refresh with the validation results.
        /// </summary>
        public void TriggerAsynchronousValidation()
        {
            if (!AllowAsynchronousValidation)
            {
                return;
            }

            // The path, username and passwords handed to the worker are read here on the UI
            // thread.
            ContextSnapshot contextSnapshot = CaptureContextSnapshot();
            ScheduleValidation(true, contextSnapshot);
        }

        /// <summary>
        /// Trigger a synchronous validation based on the current PathInfoBox state.
        /// The PathInfo.IsValid will be refresh with the validation results.
        /// </summary>
        public void TriggerSynchronousValidation()
        {
            ContextSnapshot contextSnapshot = CaptureContextSnapshot();
            // Runs the loop inline on the calling UI thread, so the result is applied before
            // returning. If a loop is already running, this only queues the snapshot and returns
            // with IsValid false, and the running loop applies the result later.
            ScheduleValidation(false, contextSnapshot);
        }

        private static int BuildErrorMessageId(Exception exception, out bool isCredentialsValid)
        {
            // Only a FaultException<RemoteFault> whose detail names InvalidCredentialException
            // counts as a credential failure. Any other exception gives generic id 6643 with the
            // credentials still considered valid.
            var faultException = exception as FaultException<RemoteFault>;
            isCredentialsValid = true;
            if (faultException == null || ((faultException.Detail.ExceptionType) != typeof(InvalidCredentialException)))
            {
                return 6643;
            }

            isCredentialsValid = false;
            // The fault text is scanned for the codes in a fixed order, and the first one found
            // decides the id. Example: a message containing AccountLockedCode returns 8294 even if
            // it also contains PasswordExpiredCode, and a message with none of the codes returns
            // 8295.
            if (exception.Message.Contains(AccountLockedCode))
            {
                return 8294;
            }

            if (exception.Message.Contains(AccountDeactivatedCode))
            {
                return 8292;
            }

            if (exception.Message.Contains(PasswordExpiredCode))
            {
                return 8296;
            }

            return 8295;
        }

        private static bool MustValidatePath(ContextSnapshot contextSnapshot)
        {
            // Returns true only for a non-empty path. An empty path ends validation here: it is
            // marked valid when IsPathEmptyAllowed is set, and marked PathRequired otherwise.
            if (!string.IsNullOrEmpty(contextSnapshot.Path))
            {
                return true;
            }

            if (contextSnapshot.IsPathEmptyAllowed)
            {
                contextSnapshot.MarkValid();
                return false;
            }

            contextSnapshot.MarkPathRequired();

            return false;
        }

        private ContextSnapshot CaptureContextSnapshot()
        {
            // Throws when called off the UI thread, because the boxes read below belong to that
            // thread.
            Dispatcher.VerifyAccess();
            // A newly typed entry is copied from each box, so the snapshot holds its own
            // SecureString. While the placeholder is showing, the password and its confirmation
            // are both the same m_password instance.
            var password = m_isPasswordAvailable ? m_passwordBox.SecurePassword.Copy() : m_password;
            var passwordConfirmation = m_isPasswordAvailable ? m_passwordBox2.SecurePassword.Copy() : m_password;
            return ContextSnapshot.Build(m_txtRemotePath.Text,
                                         m_username.Text,
                                         password,
                                         passwordConfirmation,
                                         BrowseType,
                                         IsPathEmptyAllowed,
                                         IsServerAvailable);
        }

        private void EmptyPasswordBoxes()
        {
            // Clears the SecureString inside the current PathInfo as well, and m_password too
            // while it refers to that instance.
            PathInfo.Password.Clear();
            m_passwordBox.Password = string.Empty;
            m_passwordBox2.Password = string.Empty;
            // From here on, snapshots take their passwords from the boxes instead of m_password.
            m_isPasswordAvailable = true;
        }

        /// <summary>
        /// This method checks the state of the task at the end of the validation
        /// and determines if another validation iteration is required.
        /// </summary>
        private bool EvaluateTaskContinuation(ref ContextSnapshot latestValidatedSnapshot)
        {
            // Example: while "C:\a" is being validated the user types "C:\ab", and
            // ScheduleValidation only stores the new snapshot. This method finds that it differs,
            // returns true, and the loop validates "C:\ab"; the next call finds the same snapshot
            // again and stops.
            ContextSnapshot snapshotBeforeUpdate = latestValidatedSnapshot;
            lock (m_pendingSnapshotSyncRoot)
            {
                // The ref argument is replaced by the pending snapshot, so the caller's next pass
                // validates it, and the final value is the one that gets applied.
                latestValidatedSnapshot = m_pendingSnapshot;

                //A new snapshot is available
                if (latestValidatedSnapshot != null && snapshotBeforeUpdate == null)
                {
                    return true;
                }

                //The pending snapshot differs from the one just validated.
                if (latestValidatedSnapshot != null && !latestValidatedSnapshot.Equals(snapshotBeforeUpdate))
                {
                    return true;
                }

                //No more pending validation. Mark the task as completed.
                lock (m_validationTaskRunningSyncRoot)
                {
                    // The flag is cleared while m_pendingSnapshotSyncRoot is still held. A
                    // snapshot stored by ScheduleValidation is therefore either seen above or
                    // arrives after the clear and starts a new loop.
                    m_validationTaskRunning = false;
                }
            }

            //No further validation is required.
            return false;
        }

        private void HandlePasswordChange()
        {
            // Acts only when the boxes still show the placeholder; a newly typed password is left
            // as it is.
            if (m_isPasswordAvailable)
            {
                return;
            }

            // Handlers are detached so emptying the boxes does not enter this method again through
            // PasswordChanged.
            UnsubscribeEvents();
            EmptyPasswordBoxes();
            SubscribeEvents();
        }

        private void HandlePathInfoChange()
        {
            // Handlers are detached so writing the boxes here is not taken as user edits, which
            // would empty the passwords and start extra validations; the single validation below
            // covers it all.
            UnsubscribeEvents();
            m_txtRemotePath.Text = this.PathInfo.Path;
            m_username.Text = this.PathInfo.Username;
            m_password = this.PathInfo.Password;
            // The boxes receive only a placeholder, while m_password keeps the real value for
            // snapshots.
            SetPasswordBoxesContent(m_password);

            TriggerAsynchronousValidation();

            SubscribeEvents();
        }

        private void ScheduleValidation(bool isAsync, ContextSnapshot contextSnapshot)
        {
            Dispatcher.VerifyAccess();

            // The pending snapshot is replaced even when a loop is already running, so only the
            // newest state is validated next.
            lock (m_pendingSnapshotSyncRoot)
            {
                //Register the new state we want to validate.
                m_pendingSnapshot = contextSnapshot;

                //Make the panel non valid until revalidated.
                IsValid = false;

                lock (m_validationTaskRunningSyncRoot)
                {
                    //There is no more work to be done, the task will take the pending state into account
                    if (m_validationTaskRunning)
                    {
                        return;
                    }

                    //Confirm the task will be started.
                    m_validationTaskRunning = true;
                }
            }

            //Start the task.
            if (isAsync)
            {
                // The work runs on the default task scheduler, and the result comes back to the UI
                // thread through Dispatcher.Invoke at the end of ValidateWorkItem.
                Task.Factory.StartNew(ValidateWorkItem);
            }
            else
            {
                // An inline run blocks the UI thread for the whole loop, including the remote
                // service calls.
                ValidateWorkItem();
            }
        }

        private void SetPasswordBoxesContent(SecureString password)
        {
            // A fixed ten-asterisk placeholder stands in for any stored secret, whatever its
            // length. Setting m_isPasswordAvailable to false makes snapshots use m_password
            // instead of the box text.
            if (password.Length > 0)
            {
                m_passwordBox.Password = m_passwordBox2.Password = "**********";
            }
            else
            {
                m_passwordBox.Password = m_passwordBox2.Password = string.Empty;
            }

            m_isPasswordAvailable = false;
        }

        private void SetPathInfoState(ContextSnapshot latestSnapshot)
        {
            // With no snapshot to apply, nothing on the control is changed.
            if (latestSnapshot == null)
            {
                return;
            }

            // Username, password and credential errors can show only when the snapshot is a
            // network share and credentials are required.
            IsNetworkShare = latestSnapshot.IsNetworkShare && IsCredentialsRequired;
            // Path errors show the snapshot's message id, set by whichever Mark call the
            // validation made.
            ShowPathError = latestSnapshot.FailureReason.HasFlag(FailureReason.PathRequired) || latestSnapshot.FailureReason.HasFlag(FailureReason.InvalidPath);
            PathErrorMsg = ShowPathError ? TLanguage.GetString(latestSnapshot.ErrorMsgId) : string.Empty;

            ShowUsernameError = IsNetworkShare && (latestSnapshot.FailureReason.HasFlag(FailureReason.UsernameRequired) || latestSnapshot.FailureReason.HasFlag(FailureReason.UsernameInvalid));
            UsernameErrorMsg = string.Empty;
            if (ShowUsernameError)
            {
                // When both username flags are set, UsernameRequired decides the message.
                if (latestSnapshot.FailureReason.HasFlag(FailureReason.UsernameRequired))
                {
                    UsernameErrorMsg = TLanguage.GetString(12264);
                }
                else if (latestSnapshot.FailureReason.HasFlag(FailureReason.UsernameInvalid))
                {
                    UsernameErrorMsg = TLanguage.GetString(12265);
                }
            }

            ShowPasswordsError = IsNetworkShare && (latestSnapshot.FailureReason.HasFlag(FailureReason.PasswordRequired)
                                                || latestSnapshot.FailureReason.HasFlag(FailureReason.PasswordMismatch));
            PasswordsErrorMsg = string.Empty;
            if (ShowPasswordsError)
            {
                // When both password flags are set, PasswordRequired decides the message.
                if (latestSnapshot.FailureReason.HasFlag(FailureReason.PasswordRequired))
                {
                    PasswordsErrorMsg = TLanguage.GetString(12422);
                }
                else if (latestSnapshot.FailureReason.HasFlag(FailureReason.PasswordMismatch))
                {
                    PasswordsErrorMsg = TLanguage.GetString(4536);
                }
            }

            ShowCredentialsError = IsNetworkShare && latestSnapshot.FailureReason.HasFlag(FailureReason.InvalidCredentials);
            CredentialsErrorMsg = ShowCredentialsError ? TLanguage.GetString(latestSnapshot.ErrorMsgId) : string.Empty;

            if (IsCredentialsRequired)
            {
                IsValid = latestSnapshot.FailureReason == FailureReason.None;
            }
            else
            {
                //If credentials are not required, ignore the credentials specified related error
                IsValid = (latestSnapshot.FailureReason & NonNetworkFailureReasons) == FailureReason.None;
            }

            // Warns when a network path is paired with a local user, a case ValidateNetworkPath
            // accepts without any remote check.
            ShowWarningLocalUserOnNetworkPath = IsNetworkShare && latestSnapshot.IsLocalUser;
            // A password error publishes an empty SecureString instead of the missing or
            // mismatched entry; otherwise the first password is kept. Storing the object in
            // m_latestPathInfo first lets OnPathInfoChanged skip the assignment that follows.
            m_latestPathInfo = new PathInfo(latestSnapshot.Path, latestSnapshot.Username, ShowPasswordsError ? new SecureString() : latestSnapshot.Password1, IsValid);
            PathInfo = m_latestPathInfo;
        }

        private void SubscribeEvents()
        {
            // Every caller detaches these handlers first, so repeated calls do not attach them
            // twice.
            m_txtRemotePath.TextChanged += OnPathChanged;
            m_username.TextChanged += OnUsernameChanged;
            m_passwordBox.PasswordChanged += OnPasswordBoxChanged;
            m_passwordBox2.PasswordChanged += OnPasswordBoxChanged;
            m_passwordBox.PreviewKeyDown += OnPasswordBoxPreviewKeyDown;
            m_passwordBox2.PreviewKeyDown += OnPasswordBoxPreviewKeyDown;
        }

        private void TestPathAccessibility(ContextSnapshot contextSnapshot)
        {
            // Without a service no Mark call is made, and the snapshot keeps the failure state it
            // already had.
            if (m_serverInformationService == null)
            {
                return;
            }

            if (!contextSnapshot.IsServerAvailable)
            {
                //We don't have a database connection. We cannot request any data.
                contextSnapshot.MarkValid();
                return;
            }

            bool pathExists = false;
            int messageId = 0;
            bool isCredentialsValid = true;
            // The password is converted outside the try, so a conversion failure is not turned
            // into a message id here.
            EncryptedPassword encryptedPassword = contextSnapshot.Password1.ConvertToEncryptedPassword();
            try
            {
                // A file only has to exist. A folder must exist and be writable for the given
                // user, and each failure records the id of the message to show.
                switch (contextSnapshot.BrowserSelectionType)
                {
                    case RemoteFileBrowser.BrowserSelectionType.Files:
                        {
                            if (!m_serverInformationService.FileExistsFromUser(contextSnapshot.Path, contextSnapshot.Username, encryptedPassword.RawPassword))
                            {
                                messageId = 12434;
                            }
                            else
                            {
                                pathExists = true;
                            }

                            break;
                        }

                    case RemoteFileBrowser.BrowserSelectionType.Folders:
                        {
                            if (!m_serverInformationService.DirectoryExistsFromUser(contextSnapshot.Path, contextSnapshot.Username, encryptedPassword.RawPassword))
                            {
                                messageId = 6876;
                            }
                            else if (!m_serverInformationService.HasWriteAccessToDirectoryFromUser(contextSnapshot.Path, contextSnapshot.Username, encryptedPassword.RawPassword))
                            {
                                messageId = 6877;
                            }
                            else
                            {
                                pathExists = true;
                            }

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Example: a generic exception gives id 6643 with the credentials still valid, so
                // the path is reported through MarkPathRequired(6643); a credential fault goes to
                // MarkInvalidCredentials instead.
                messageId = BuildErrorMessageId(ex, out isCredentialsValid);
            }

            // Credential failures are reported before path failures, so a rejected login never
            // shows up as a missing folder.
            if (!isCredentialsValid)
            {
                contextSnapshot.MarkInvalidCredentials(messageId);
                return;
            }

            if (!pathExists)
            {
                contextSnapshot.MarkPathRequired(messageId);
                return;
            }

            contextSnapshot.MarkValid();
        }

        private void UnsubscribeEvents()
        {
            m_txtRemotePath.TextChanged -= OnPathChanged;
            m_username.TextChanged -= OnUsernameChanged;
            m_passwordBox.PasswordChanged -= OnPasswordBoxChanged;
            m_passwordBox2.PasswordChanged -= OnPasswordBoxChanged;
            m_passwordBox.PreviewKeyDown -= OnPasswordBoxPreviewKeyDown;
            m_passwordBox2.PreviewKeyDown -= OnPasswordBoxPreviewKeyDown;
        }

        private bool ValidateCredentials(ContextSnapshot contextSnapshot)
        {
            FailureReason failureReasonUsername = FailureReason.None;
            FailureReason failureReasonPassword = FailureReason.None;
            // An empty username gives UsernameRequired; otherwise UsernameValidationRule decides
            // between no failure and UsernameInvalid.
            if (string.IsNullOrEmpty(contextSnapshot.Username))
            {
                failureReasonUsername = FailureReason.UsernameRequired;
            }
            else
            {
                var isUsernameValid = new UsernameValidationRule().Validate(contextSnapshot.Username, CultureInfo.CurrentUICulture);

                failureReasonUsername = isUsernameValid.IsValid ? FailureReason.None : FailureReason.UsernameInvalid;
            }

            string password1 = null;
            string password2 = null;
            // The password boxes are read live on the UI thread at Send priority, blocking the
            // worker until that thread responds, rather than being taken from the snapshot. When
            // they hold the placeholder, both strings are the same asterisks and pass.
            Dispatcher.Invoke(DispatcherPriority.Send, (Action)(() =>
            {
                password1 = m_passwordBox.Password;
                password2 = m_passwordBox2.Password;
            }));

            // An empty box gives PasswordRequired, and two filled boxes that differ give
            // PasswordMismatch.
            if (string.IsNullOrEmpty(password1) || string.IsNullOrEmpty(password2))
            {
                failureReasonPassword = FailureReason.PasswordRequired;
            }
            else if (!string.Equals(password1, password2, StringComparison.CurrentCulture))
            {
                failureReasonPassword = FailureReason.PasswordMismatch;
            }

            if (failureReasonUsername == FailureReason.None && failureReasonPassword == FailureReason.None)
            {
                return true;
            }

            // Both reasons are recorded together, so username and password errors can be shown at
            // the same time.
            contextSnapshot.MarkInvalidCredentials(failureReasonUsername, failureReasonPassword);
            return false;
        }

        private void ValidateLocalPath(ContextSnapshot contextSnapshot)
        {
            // A local path skips the credential checks and goes straight to the existence and
            // access test.
            TestPathAccessibility(contextSnapshot);
        }

        private void ValidateNetworkPath(ContextSnapshot contextSnapshot)
        {
            // Credentials are checked locally first, and any failure stops before a remote call is
            // made.
            if (!ValidateCredentials(contextSnapshot))
            {
                return;
            }

            // A local user is accepted without testing the path; SetPathInfoState shows a warning
            // for this case instead.
            if (contextSnapshot.IsLocalUser)
            {
                contextSnapshot.MarkValid();
                return;
            }

            TestPathAccessibility(contextSnapshot);
        }

        private void ValidateSnapshot(ContextSnapshot contextSnapshot)
        {
            if (contextSnapshot == null)
            {
                return;
            }

            // Empty paths are settled inside MustValidatePath and need no remote check.
            if (!MustValidatePath(contextSnapshot))
            {
                return;
            }

            // The snapshot's IsNetworkShare decides whether credentials are checked before the
            // path test.
            if (contextSnapshot.IsNetworkShare)
            {
                ValidateNetworkPath(contextSnapshot);
            }
            else
            {
                ValidateLocalPath(contextSnapshot);
            }
        }

        private void ValidateWorkItem()
        {
            ContextSnapshot latestSnapshot;
            // Reads the snapshot that ScheduleValidation stored just before starting this work
            // item, or a newer one.
            lock (m_pendingSnapshotSyncRoot)
            {
                latestSnapshot = m_pendingSnapshot;
            }

            //We take a lock here to protect the state from being changed during the validation.
            lock (m_taskSyncRoot)
            {
                bool reValidate;
                do
                {
                    // ValidateSnapshot records its result on the snapshot through Mark calls.
                    // Nothing is published until the loop ends, so intermediate results never
                    // reach the control.
                    ValidateSnapshot(latestSnapshot);
                    reValidate = EvaluateTaskContinuation(ref latestSnapshot);
                } while (reValidate);
            }

            //Apply the last snapshot we validated.
            //If there was no snapshot to apply we use: null.
            Action invokedAction = () =>
            {
                SetPathInfoState(latestSnapshot);
            };
            // Invoke blocks the worker until SetPathInfoState has run on the UI thread. During a
            // synchronous validation the caller is already on that thread, so the call runs
            // directly.
            Dispatcher.Invoke(DispatcherPriority.Normal, invokedAction);
        }

        #endregion
    }
}
