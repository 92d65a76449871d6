/*
 * Drives the taskbar's window buttons (minimize, maximize/restore, close), its notification tray,
 * and a warning that appears when the updater service has not connected for more than a day. The
 * warning is computed only for an administrator of a Configuration application whose license holds
 * a valid subscription. Initialize must run first: it caches the workspace, proxy and monitor
 * window, hooks workspace and proxy events, and prepares converters and a five-minute timer.
 * OnLoaded then subscribes to the monitor window's state events. Logon refreshes the updater data
 * and may start the timer, logoff clears the data and stops it, and system-configuration
 * invalidations refresh it too. Dispose removes these subscriptions, and two converters at the end
 * pick the close-button style and format counts.
 */
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.License;
using Lantedor.Platform.Windows.Data;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data.Converters;
using Lantedor.Workspace.Monitors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Lantedor.Platform.Windows.Controls.Taskbar;

using Geometry = System.Windows.Media.Geometry;


/// <summary>
/// Interaction logic for SystemButtons.xaml
/// </summary>
public partial class SystemButtons : UserControl, IDisposable
{
    #region Fields

    /// <summary>
    /// Copied from the workspace by RefreshUpdaterServiceData and Unknown until then, so the
    /// Configuration checks in the timer, refresh and invalidation paths stay false before
    /// Initialize supplies a workspace.
    /// </summary>
    public static readonly DependencyProperty ApplicationTypeProperty = DependencyProperty.Register(nameof(ApplicationType), typeof(ApplicationType), typeof(SystemButtons), new PropertyMetadata(ApplicationType.Unknown));
    public static readonly DependencyProperty IsAdministratorProperty = DependencyProperty.Register(nameof(IsAdministrator), typeof(bool), typeof(SystemButtons), new PropertyMetadata(false));
    /// <summary>
    /// Set to true only when a recorded updater connection is older than one day. It is a
    /// dependency property, so any binding on it is notified when it changes.
    /// </summary>
    public static readonly DependencyProperty ShowConnectionMissingProperty = DependencyProperty.Register(nameof(ShowConnectionMissing), typeof(bool), typeof(SystemButtons), new PropertyMetadata(false));

    /// <summary>
    /// Created once here, but its interval and Tick handler are set in Initialize and it starts
    /// only through StartUpdaterServiceTimer. Ticks run on the dispatcher thread, so the refresh
    /// can set dependency properties directly.
    /// </summary>
    private readonly DispatcherTimer m_updaterServiceTimer = new();

    /// <summary>
    /// Assigned in Initialize and subscribed in OnLoaded, so Initialize must precede Loaded or the
    /// glyph never follows window state changes.
    /// </summary>
    private IMonitorWindow m_monitorWindow;
    private IDatastoreProxy m_proxy;
    /// <summary>
    /// DateTime.MinValue means no connection has been recorded. The value is compared with
    /// DateTime.UtcNow and converted with ToLocalTime for display.
    /// </summary>
    private DateTime m_lastConnectionTime;
    private string m_connectionError;

    #endregion

    #region Constructors

    public SystemButtons()
    {
        // Must run before the lines below, which read Resources and m_closeButton.
        InitializeComponent();

        // Tricky converter!
        if (Resources["CloseButtonStyleConverter"] is CloseButtonStyleConverter converter)
        {
            // The standalone style goes first and the tray style second, matching the parameter
            // order of CloseButtonStyleConverter.Initialize.
            converter.Initialize(
                (Style)Resources["SystemTrayButtonCloseStandAlone"],
                (Style)Resources["SystemTrayButtonClose"]);

            // In Contextual mode, the style was not initialized because StyleProperty was bound before the Converter was initialized
            // 1078089 - Force Object Converter to refresh create taskbar button style.
            var binding = BindingOperations.GetMultiBindingExpression(m_closeButton, FrameworkElement.StyleProperty);
            // The style multibinding may already have converted while the converter held no
            // styles, returning null; forcing UpdateTarget re-runs Convert now that both styles
            // are set.
            binding?.UpdateTarget();
        }

        // Loaded can fire more than once, which is why OnLoaded unsubscribes before it subscribes.
        Loaded += OnLoaded;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Holds the result of the cast in Initialize. It is null when the passed workspace does not
    /// implement this interface, and then the workspace, proxy and updater features stay inactive.
    /// </summary>
    private IWorkspace Workspace { get; set; }

    public ApplicationType ApplicationType
    {
        get => (ApplicationType)GetValue(ApplicationTypeProperty);
        set => SetValue(ApplicationTypeProperty, value);
    }

    public bool IsAdministrator
    {
        get => (bool)GetValue(IsAdministratorProperty);
        set => SetValue(IsAdministratorProperty, value);
    }

    public bool ShowConnectionMissing
    {
        get => (bool)GetValue(ShowConnectionMissingProperty);
        set => SetValue(ShowConnectionMissingProperty, value);
    }

    #endregion

    #region Methods

    /// <summary>
    /// The timer stops first so no tick refreshes state mid-teardown. Each unsubscribe helper
    /// checks for null itself.
    /// </summary>
    public void Dispose()
    {
        StopUpdaterServiceTimer();
        UnsubscribeMonitorWindow();
        UnsubscribeWorkspace();
        UnsubscribeProxy();
    }

    /// <summary>
    /// Raises the <see cref="UIElement.LostFocus"/> routed event by using the event data that is provided.
    /// </summary>
    /// <param name="e">A <see cref="RoutedEventArgs"/> that contains event data. This event data must contain the identifier for the LostFocus event.</param>
    /// <remarks>
    /// The <see cref="SystemButtons"/> class override the <see cref="OnLostFocus"/> method with its own implementation.
    /// </remarks>
    /// <remarks>
    /// <para>Fixes issue that happens when using the "x" close button OR the "preview/publish" button while a map popup was open 
    /// and the mouse was over the map.  What would happen was that the popup would wait for the mouse to hover it to close
    /// making it hard for the us to actually close the client.</para>
    /// <para>The Workspace is downcasted to IWorkspace because i don't want to change StoryBoard's implementation</para>
    /// <para>We don't want to fully implement that interface because it would be bad to reference some of its properties in the Standalone.</para>
    /// </remarks>
    protected override void OnLostFocus(RoutedEventArgs e)
    {
        // Forcing the command context to local raises IsLocalChanged;
        // OnCommandContextIsLocalChanged reacts only when IsLocal becomes false.
        base.OnLostFocus(e);
        if (Workspace is not null)
        {
            Workspace.CommandManager.Context.IsLocal = true;
        }
    }

    private void OnCloseClick(object sender, RoutedEventArgs e)
    {
        // Any null link in the chain makes the click a no-op.
        Workspace?.DefaultMonitor?.Window?.Close();
    }

    private void OnCommandContextIsLocalChanged(object sender, EventArgs e)
    {
        // This handler is attached only when Workspace is non-null, so Workspace itself needs no
        // check here.
        if (!Workspace.CommandManager.Context.IsLocal && Workspace.ActiveMonitor?.Window is not null)
        {
            Workspace.ActiveMonitor.Window.Focus();
        }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Removing first keeps handlers from being attached twice when Loaded repeats.
        UnsubscribeMonitorWindow();
        SubscribeMonitorWindow();
        RefreshButtonState();
        RefreshMaximizeRestoreButton();

        // Compact mode hides the tray items, shadows and command-context panel. Nothing in this
        // class shows them again.
        if (FeatureAvailabilityManager.IsSecurityCenterCompact)
        {
            m_panelTray.Background = Brushes.Transparent;
            m_trayItems.Visibility = Visibility.Collapsed;
            m_frameShadow.Visibility = Visibility.Collapsed;
            m_frameShadow3.Visibility = Visibility.Collapsed;
            m_panelCommandContext.Visibility = Visibility.Collapsed;
        }
    }

    private void OnMaximizeRestoreClick(object sender, RoutedEventArgs e)
    {
        if (Workspace == null || m_monitorWindow == null)
        {
            return;
        }

        // Only the default monitor's window responds; RefreshButtonState also collapses this
        // button on other monitors.
        bool isDefaultMonitor = m_monitorWindow.Monitor.IsDefault;
        if (isDefaultMonitor)
        {
            // Example: maximized but not fullscreen with a tile layout active, so
            // IsFullscreenVideo is cleared before Restore. When fullscreen, the layout is left
            // untouched and only Restore runs.
            if (m_monitorWindow.IsFullscreen || m_monitorWindow.WindowState == WindowState.Maximized)
            {
                //If we are in window state, reset full screen only!
                if (Workspace?.ActiveMonitor?.ActivePage is ITileLayout tileLayout && !m_monitorWindow.IsFullscreen)
                {
                    tileLayout.IsFullscreenVideo = false;
                }
                m_monitorWindow.Restore();
            }
            else if (m_monitorWindow.WindowState == WindowState.Normal)
            {
                // A minimized window matches neither branch, so the click does nothing.
                m_monitorWindow.Maximize();
            }
        }
    }

    private void OnMinimizeClick(object sender, RoutedEventArgs e)
    {
        if (m_monitorWindow is not null)
        {
            m_monitorWindow.Minimize();
        }
    }

    private void OnMonitorWindowIsFullscreenChanged(object sender, IsFullscreenChangedEventArgs e)
    {
        RefreshMaximizeRestoreButton();
    }

    private void OnMonitorWindowWindowStateChanged(object sender, EventArgs e)
    {
        RefreshMaximizeRestoreButton();
    }

    private void OnNotificationsTrayStackPanelLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is NotificationsTrayStackPanel stackPanel)
        {
            stackPanel.Initialize(Workspace);
        }
    }

    private void ResetUpdaterServiceData()
    {
        // Clearing the admin flag and the warning hides the indicator while no user is logged on.
        m_lastConnectionTime = DateTime.MinValue;
        m_connectionError = string.Empty;
        IsAdministrator = false;
        ShowConnectionMissing = false;
    }

    private void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
    {
        // The refresh runs first because it copies ApplicationType from the workspace, which
        // StartUpdaterServiceTimer then checks.
        RefreshUpdaterServiceData();
        RefreshButtonState();
        StartUpdaterServiceTimer();
    }

    private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
    {
        ResetUpdaterServiceData();
        RefreshButtonState();
        StopUpdaterServiceTimer();
    }

    private void OnTrayMouseButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Marking double-clicks as handled stops them from routing beyond the tray.
        if (e.ClickCount > 1)
        {
            e.Handled = true;
        }
    }

    private void OnWorkspaceIsMultipleMonitorPropertyChanged(object sender, EventArgs e)
    {
        RefreshMaximizeRestoreButton();
    }

    private void OnNoConnectionClick(object sender, RoutedEventArgs e)
    {
        // The last connection time is shown in local time with the "G" general date/long time
        // pattern of the current culture.
        string instructionText = string.Format(TLanguage.GetString(12882), m_lastConnectionTime.ToLocalTime().ToString("G"));

        // When an error text is recorded, the longer overload adds it to the message box;
        // otherwise only the instruction text is shown.
        if (string.IsNullOrWhiteSpace(m_connectionError))
        {
            EmoMessageBox.Show(TLanguage.GetString(12812), instructionText, TLanguage.GetString(19), EmoMessageBoxImage.Warning, owner: null);
        }
        else
        {
            EmoMessageBox.Show(TLanguage.GetString(12812), instructionText, m_connectionError, TLanguage.GetString(19), EmoMessageBoxImage.Warning, owner: null);
        }
    }

    public void AddPadding(bool show)
    {
        // A negative vertical margin of 10 lets the tray items extend past the strip's top and
        // bottom edges; false restores a zero margin.
        m_trayItems.Margin = show ? new Thickness(0, -10, 0, -10) : new Thickness();
    }

    public UIElement GetNotificationTrayContainer()
    {
        return m_panelTray;
    }

    public void Initialize(Lantedor.Workspace.IWorkspace workspace, ContextMenu menu, IMonitorWindow monitorWindow)
    {
        // The incoming workspace is a broader type. Only a workspace that also implements
        // IWorkspace gets subscriptions, a proxy and converters.
        Workspace = workspace as IWorkspace;
        if (Workspace is not null)
        {
            SubscribeWorkspace();

            m_proxy = Workspace.Proxy;
            SubscribeProxy();

            InitializeConverters();
            RefreshUpdaterServiceData();
        }

        // The interval and handler are set even without a workspace, but the timer starts only
        // from a logon via StartUpdaterServiceTimer.
        m_updaterServiceTimer.Interval = TimeSpan.FromMinutes(5);
        m_updaterServiceTimer.Tick += OnUpdaterServiceTimerTick;

        ContextMenu = menu;

        m_monitorWindow = monitorWindow;
    }

    public void RefreshButtonState()
    {
        // Visibility is rebuilt from scratch on each call: minimize is shown, maximize/restore is
        // shown only on the default monitor, then both are hidden for a connected Monitoring
        // application whose user lacks ChangeClientViews.
        m_minimizeButton.Visibility = Visibility.Visible;

        if (m_monitorWindow?.Monitor?.IsDefault == true)
        {
            m_maximizeRestoreButton.Visibility = Visibility.Visible;
        }
        else
        {
            m_maximizeRestoreButton.Visibility = Visibility.Collapsed;
        }

        if (Workspace != null && Workspace.IsInitialized && Workspace.IsConnected && Workspace.ApplicationType == ApplicationType.Monitoring && !Workspace.Privileges.HasPrivilege(Privilege.ChangeClientViews))
        {
            m_minimizeButton.Visibility = Visibility.Collapsed;
            m_maximizeRestoreButton.Visibility = Visibility.Collapsed;
        }
    }

    public void ShowBorder(bool show)
    {
        // Example: show true gives the panels 4 (command context 5) bottom margin and the control
        // margin 0. With false those bottom margins drop to 0 (command context 1) and the control
        // gets margin 1.
        m_panelTray.Margin = new Thickness(0, 0, 0, show ? 4 : 0);
        m_panelConnexionIssue.Margin = new Thickness(0, 0, 4, show ? 4 : 0);
        m_panelCommandContext.Margin = new Thickness(1, 1, 5, show ? 5 : 1);
        Margin = new Thickness(show ? 0 : 1);
    }

    private void StartUpdaterServiceTimer()
    {
        // Without all three conditions there is no periodic refresh; the data then updates only on
        // logon and system-configuration invalidation.
        if (Workspace.Proxy.IsAdministrator
            && ApplicationType == ApplicationType.Configuration
            && IsLicenseUnderSubscription())
        {
            m_updaterServiceTimer.Start();
        }
    }

    private void StopUpdaterServiceTimer()
    {
        m_updaterServiceTimer.Stop();
    }

    private void OnUpdaterServiceTimerTick(object sender, EventArgs e)
    {
        RefreshUpdaterServiceData();
    }

    private void RefreshUpdaterServiceData()
    {
        if (Workspace is not null)
        {
            // Both values are re-read on every refresh, so a change in the proxy's admin status is
            // picked up on the next logon, tick or invalidation.
            ApplicationType = Workspace.ApplicationType;
            IsAdministrator = Workspace.Proxy.IsAdministrator;

            // For non-administrators or other application types, ShowConnectionMissing keeps
            // whatever value it had.
            if (IsAdministrator && ApplicationType == ApplicationType.Configuration)
            {
                if (IsLicenseUnderSubscription())
                {
                    var systemConfiguration = m_proxy.EntityManager.SystemConfiguration;
                    // With no system configuration, the stored time, error and flag stay
                    // unchanged.
                    if (systemConfiguration is not null)
                    {
                        m_lastConnectionTime = systemConfiguration.UpdaterServiceData.LastConnectionTime;
                        m_connectionError = systemConfiguration.UpdaterServiceData.ConnectionError;

                        // Example: a last connection 30 hours before UtcNow exceeds one day, so
                        // the warning shows. At 20 hours, or when the time is MinValue, the
                        // warning is cleared.
                        var utcNow = DateTime.UtcNow;
                        //Update Service start, UpdaterService is offline because LastConnectionTime is not set.
                        if (m_lastConnectionTime != DateTime.MinValue)
                        {
                            //LastConnectionTime is more than 1 day ago.
                            if ((utcNow - m_lastConnectionTime) > TimeSpan.FromDays(1))
                            {
                                ShowConnectionMissing = true;
                                return;
                            }
                        }
                        ShowConnectionMissing = false;
                    }
                }
                else
                {
                    ShowConnectionMissing = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when proxy, system configuration, license, non-blank AdditionalInformation
    /// and a deserialized, valid subscription are all present; any missing step yields false.
    /// </summary>
    private bool IsLicenseUnderSubscription()
    {
        if (m_proxy is not null)
        {
            var systemConfiguration = m_proxy.EntityManager.SystemConfiguration;

            if (systemConfiguration is not null)
            {
                ITLicenseInfo license = systemConfiguration.License;

                if (license is not null && !string.IsNullOrWhiteSpace(license.AdditionalInformation))
                {
                    // The subscription XML is parsed again on every call, which happens on each
                    // refresh and each timer start.
                    XmlSubscriptionInformation xmlSubscriptionInformation = XmlSubscriptionInformation.Deserialize(license.AdditionalInformation);
                    if (xmlSubscriptionInformation is not null && xmlSubscriptionInformation.IsSubscriptionValid())
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Both converters receive the same workspace. A resource that is missing or of another type is
    /// skipped without error.
    /// </summary>
    private void InitializeConverters()
    {
        // Update workspace for the EntityIconProvider
        if (Resources["EntityToIconConverter"] is WorkspaceConverter converter)
        {
            converter.Initialize(Workspace);
        }
        // Update workspace for the EntityToMonitorConverter
        if (Resources["EntityToMonitorConverter"] is WorkspaceConverter monitorConverter)
        {
            monitorConverter.Initialize(Workspace);
        }
    }

    private void RefreshMaximizeRestoreButton()
    {
        // Maximized and fullscreen both show the restore glyph; normal or minimized show maximize.
        // Without a window the glyph is left as it is.
        if (m_monitorWindow != null)
        {
            if (m_monitorWindow.WindowState == WindowState.Maximized)
            {
                m_maximizeRestorePath.Data = (Geometry)Resources["GeometryRestore"];
            }
            else if (m_monitorWindow.IsFullscreen)
            {
                m_maximizeRestorePath.Data = (Geometry)Resources["GeometryRestore"];
            }
            else
            {
                m_maximizeRestorePath.Data = (Geometry)Resources["GeometryMaximize"];
            }
        }
    }

    private void SubscribeMonitorWindow()
    {
        if (m_monitorWindow is not null)
        {
            m_monitorWindow.WindowStateChanged += OnMonitorWindowWindowStateChanged;
            m_monitorWindow.IsFullscreenChanged += OnMonitorWindowIsFullscreenChanged;
        }
    }

    private void SubscribeProxy()
    {
        if (m_proxy is not null)
        {
            m_proxy.LoggedOn += OnProxyLoggedOn;
            m_proxy.LoggedOff += OnProxyLoggedOff;
            // Lets OnEntityInvalidated pick up changes to the system configuration's updater data
            // without waiting for the timer.
            m_proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
        }
    }

    private void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
    {
        // Only one refresh runs per event: the first update that names the system configuration
        // entity with ModifiedEntity set triggers it, and the loop then breaks.
        if (Workspace.Proxy.IsAdministrator && ApplicationType == ApplicationType.Configuration)
        {
            foreach (var updateData in e.Updates)
            {
                if (updateData.EntityGuid == m_proxy.EntityManager.SystemConfiguration.EntityGuid && updateData.IsFlagSet(ValidFlags.ModifiedEntity))
                {
                    RefreshUpdaterServiceData();
                    break;
                }
            }
        }
    }

    private void SubscribeWorkspace()
    {
        if (Workspace is not null)
        {
            Workspace.CommandManager.Context.IsLocalChanged += OnCommandContextIsLocalChanged;
            Workspace.IsMultipleMonitorPropertyChanged += OnWorkspaceIsMultipleMonitorPropertyChanged;
        }
    }

    private void UnsubscribeMonitorWindow()
    {
        if (m_monitorWindow is not null)
        {
            m_monitorWindow.WindowStateChanged -= OnMonitorWindowWindowStateChanged;
            m_monitorWindow.IsFullscreenChanged -= OnMonitorWindowIsFullscreenChanged;
        }
    }

    private void UnsubscribeProxy()
    {
        if (m_proxy is not null)
        {
            m_proxy.LoggedOn -= OnProxyLoggedOn;
            m_proxy.LoggedOff -= OnProxyLoggedOff;
            m_proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
        }
    }

    private void UnsubscribeWorkspace()
    {
        if (Workspace is not null)
        {
            Workspace.CommandManager.Context.IsLocalChanged -= OnCommandContextIsLocalChanged;
            Workspace.IsMultipleMonitorPropertyChanged -= OnWorkspaceIsMultipleMonitorPropertyChanged;
        }
    }

    #endregion
}

/// <summary>
/// Value converter for the StyleProperty of the close button in the taskbar.
/// </summary>
/// <remarks>
/// <para>Discriminates style according to the binding of <see cref="TrayManager.MaximizedObjects"/> and <see cref="TrayManager.HasNotifications"/>.</para>
/// <para>Taken from StoryBoard, because our logic is the same than theirs, and this control is not used by any other but them and us.</para>
/// </remarks>
internal sealed class CloseButtonStyleConverter : OneWayMultiValueConverter
{
    #region Fields

    /// <summary>
    /// Both styles stay null until Initialize, and Convert returns null until both are set.
    /// </summary>
    private Style m_styleSystemTrayButtonClose;
    private Style m_styleSystemTrayButtonCloseStandAlone;

    #endregion

    #region Methods

    public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Not initialized :(
        if (m_styleSystemTrayButtonCloseStandAlone == null || m_styleSystemTrayButtonClose == null)
        {
            return null;
        }

        // At initialization and with our features, there is never any maximized objects.
        Style closeStyleToApply = m_styleSystemTrayButtonCloseStandAlone;
        // The converter expects exactly two booleans: maximized objects, then has notifications.
        // Example: [false, true] selects the tray style, [false, false] keeps the standalone
        // style, and any other shape also keeps standalone.
        if (values.Length == 2 && values[0] is bool && values[1] is bool)
        {
            bool maximizedObjects = (bool)values[0];
            bool hasNotifications = (bool)values[1];

            if (maximizedObjects || hasNotifications)
            {
                closeStyleToApply = m_styleSystemTrayButtonClose;
            }
        }
        return closeStyleToApply;
    }

    public void Initialize(Style styleAlone, Style styleNotAlone)
    {
        // The parameter names are crossed relative to the fields: styleNotAlone fills the tray
        // field and styleAlone the standalone one.
        m_styleSystemTrayButtonClose = styleNotAlone;
        m_styleSystemTrayButtonCloseStandAlone = styleAlone;
    }

    #endregion
}

/// <summary>
/// Value converter for integer.
/// </summary>
internal sealed class IntToTiretConverter : OneWayValueConverter
{
    #region Methods

    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Example: 3 gives "3", while 0 or -2 give "-". A non-integer or null value gives an empty
        // string. Positive numbers use the invariant culture, so the text does not depend on the
        // current culture.
        if (value is int number)
        {
            if (number > 0)
            {
                return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                return "-";
            }
        }
        return string.Empty;
    }

    #endregion
}
