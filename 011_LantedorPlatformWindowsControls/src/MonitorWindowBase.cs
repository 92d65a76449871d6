/*
 * Provides the base WPF window for one monitor of a multi-monitor workspace. Initialize receives
 * the workspace, monitor and screen, subscribes to page removal and workspace initialization, and
 * binds ActiveView, IsFullscreen and ShowTilesOnly. IsFullscreen is bound to the workspace's
 * IsMultipleMonitor, and the other two are bound to the monitor context used as DataContext. Every
 * WindowState change goes through a coerce callback and a change callback that keep non-default
 * monitor windows out of Normal and pass the new state to the other monitor windows. Fullscreen,
 * fullscreen-video and restore paths switch resize mode and window style, and a window-procedure
 * hook answers WM_GETMINMAXINFO with the right monitor's area. The default window's normal
 * geometry is cached in fields that are loaded from and saved to the workspace "Window" options.
 */
using Lantedor.Drawing;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Interop.PInvoke;
using Lantedor.Platform.Common;
using Lantedor.Platform.Windows.Controls.Taskbar;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data.Diagnostics;
using Lantedor.Workspace;
using Lantedor.Workspace.Pages;
using Lantedor.Workspace.Monitors;
using Lantedor.Workspace.Options;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using Lantedor.Themes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using Window = System.Windows.Window;
using Screen = System.Windows.Forms.Screen;
using IMonitor = Lantedor.Epsilon.Common.Interfaces.Monitors.IMonitor;
using Lantedor.Platform.Windows.Data.Notifications;
using Application = System.Windows.Application;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Subclasses supply Canvas, MasterGrid, Taskbar, the modal panels, RefreshLayout and the popup
    /// and home-page members; here they return null or do nothing. OnActiveViewChanged dereferences
    /// Canvas whenever a non-null view arrives, so a subclass that shows pages must override it.
    /// </summary>
    public class MonitorWindowBase : GlassWindow, IMonitorWindow, IDisposable, IModalHost
    {
        /// <summary>
        /// Set only by Initialize, as the configuration's EnableRatioViewbox flag combined with
        /// HasNoMinSize, so it stays false whenever the monitor keeps a minimum size.
        /// </summary>
        public static readonly DependencyProperty EnableRatioViewboxProperty = DependencyProperty.Register("EnableRatioViewbox", typeof(bool), typeof(MonitorWindowBase), new PropertyMetadata(false));
        /// <summary>
        /// A change invokes the virtual OnFadingMessageChanged, which is empty in this class.
        /// </summary>
        public static readonly DependencyProperty FadingMessageProperty = DependencyProperty.Register("FadingMessage", typeof(string), typeof(MonitorWindowBase), new PropertyMetadata(string.Empty, OnPropertyFadingMessageChanged));
        public static readonly DependencyProperty HasNoMinSizeProperty = DependencyProperty.Register("HasNoMinSize", typeof(bool), typeof(MonitorWindowBase), new PropertyMetadata(false, OnPropertyHasNoMinSizeChanged));
        /// <summary>
        /// The coerce callback returns true while ForceFullscreen is set, whatever value is
        /// requested. Initialize binds this property one-way to the workspace's IsMultipleMonitor,
        /// and SwitchMonitorWindows uses SetCurrentValue so that binding survives.
        /// </summary>
        public static readonly DependencyProperty IsFullscreenProperty = DependencyProperty.Register("IsFullscreen", typeof(bool), typeof(MonitorWindowBase), new PropertyMetadata(false, OnPropertyIsFullscreenChanged, OnPropertyIsFullscreenCoerceValue));
        public static readonly DependencyProperty IsFullscreenVideoProperty = DependencyProperty.Register("IsFullscreenVideo", typeof(bool), typeof(MonitorWindowBase), new PropertyMetadata(false, OnPropertyIsFullscreenVideoChanged));
        /// <summary>
        /// Reads true until BindIsTaskbarAutoHideProperty attaches its multi-binding, which happens
        /// on workspace initialization or on the first activation that finds no binding.
        /// </summary>
        public static readonly DependencyProperty IsTaskbarAutoHideProperty = DependencyProperty.Register("IsTaskbarAutoHide", typeof(bool), typeof(MonitorWindowBase), new PropertyMetadata(true));
        public static readonly DependencyProperty NotShowTilesOnlyProperty = DependencyProperty.Register("NotShowTilesOnly", typeof(bool), typeof(MonitorWindowBase), new PropertyMetadata(true));
        /// <summary>
        /// BindWindowToScreen sets both minimums from the screen's working area, capped at 1024 by
        /// 768. WmGetMinMaxInfo uses them as the minimum track size, and WM_ENTERSIZEMOVE compares
        /// the window against them.
        /// </summary>
        public static readonly DependencyPropertyKey ScreenMinimumHeightPropertyKey = DependencyProperty.RegisterReadOnly("ScreenMinimumHeight", typeof(int), typeof(MonitorWindowBase), new PropertyMetadata(0));
        public static readonly DependencyPropertyKey ScreenMinimumWidthPropertyKey = DependencyProperty.RegisterReadOnly("ScreenMinimumWidth", typeof(int), typeof(MonitorWindowBase), new PropertyMetadata(0));
        /// <summary>
        /// Bound to "ActivePage.View" on the DataContext, which is the monitor context. Each change
        /// swaps which page view is visible in Canvas.
        /// </summary>
        private static readonly DependencyProperty ActiveViewProperty = DependencyProperty.Register("ActiveView", typeof(FrameworkElement), typeof(MonitorWindowBase), new PropertyMetadata(null, OnPropertyActiveViewChanged));
        /// <summary>
        /// Read-only from outside. When it changes, IsFullscreen is coerced again, so setting it to
        /// true turns fullscreen on at once.
        /// </summary>
        private static readonly DependencyPropertyKey ForceFullscreenPropertyKey = DependencyProperty.RegisterReadOnly("ForceFullscreen", typeof(bool), typeof(MonitorWindowBase), new PropertyMetadata(false, OnPropertyForceFullscreenChanged));
        /// <summary>
        /// Bound to "ActivePage.ShowTilesOnly". A change only triggers RefreshLayout.
        /// </summary>
        private static readonly DependencyProperty ShowTilesOnlyProperty = DependencyProperty.Register("ShowTilesOnly", typeof(bool), typeof(MonitorWindowBase), new PropertyMetadata(false, OnPropertyShowTilesOnlyChanged));
        /// <summary>
        /// Set when a size/move starts while the window is smaller than the screen minimum. At the
        /// end of that move the glass frame is recalculated from MasterGrid, and
        /// UpdateGlassWindowFrame clears the flag.
        /// </summary>
        private bool m_updateGlassWindowFrame;
        /// <summary>
        /// Holds the view whose DataContext was set to this window's DataContext. That DataContext
        /// is cleared on the next active-view change, so a hidden view keeps no binding to the
        /// monitor context.
        /// </summary>
        private FrameworkElement m_bindedView;
        /// <summary>
        /// Set once in the static constructor, true unless the UI configuration says otherwise.
        /// While it is true and the window is fullscreen, full monitor bounds are used in place of
        /// the working area, covering the taskbar.
        /// </summary>
        private static readonly bool WindowOverTaskbar;

        /// <summary>
        /// Written at the end of the state-change handler. UpdateMaximizedState runs before that
        /// write, so there it still holds the state being left.
        /// </summary>
        private WindowState m_previousWindowState;
        /// <summary>
        /// The screen the window was on when it last entered fullscreen. ApplyWindowStyle falls
        /// back to Screen when this is null.
        /// </summary>
        private Screen m_screenBeforeFullscreen;
        /// <summary>
        /// The window's cached normal geometry in WPF units, meant for the default monitor.
        /// LoadOptions and SaveSizeAndPosition fill these fields, and RestoreWindow and SaveOptions
        /// read them. They are multiplied by the DPI ratios whenever they go to SetWindowPos.
        /// </summary>
        private double m_windowHeight;
        private double m_windowLeft;
        /// <summary>
        /// The state to return to when fullscreen ends. It is set by Maximize, Restore and
        /// SaveSizeAndPosition, never by Minimize.
        /// </summary>
        private WindowState m_windowState;
        /// <summary>
        /// Captured by SetWindowToFullscreenVideo and applied again when IsFullscreenVideo turns
        /// false.
        /// </summary>
        private WindowState m_windowStateBeforeFullScreenVideo;
        private double m_windowTop;
        private double m_windowWidth;
        /// <summary>
        /// True while SetInternalWindowState applies a state pushed from another monitor window.
        /// OnWindowStateChanged then skips its own broadcast, so windows do not keep pushing states
        /// back and forth.
        /// </summary>
        private bool m_isApplyingWindowState;
        /// <summary>
        /// The hash code of the screen passed to Initialize, handed to GetMonitorInfo as a monitor
        /// handle. It is zero before Initialize, and then GetScreenInfo returns false.
        /// </summary>
        private IntPtr m_monitorPtr;

        /// <summary>
        /// Re-entrancy guard. SetWindowToFullScreen changes WindowState and position, which can
        /// send WM_SIZE, and WindowProc's WM_SIZE branch calls SetWindowToFullScreen again while
        /// IsFullscreen is set.
        /// </summary>
        private bool m_settingToFullscreen;

        public Guid ActivePinnedContent { get; set; }

        public FrameworkElement ActiveView
        {
            get { return (FrameworkElement)GetValue(ActiveViewProperty); }
        }

        public AdornerLayer AdornerLayer { get; protected set; }

        public int? AssociatedMonitor { get; set; }

        /// <summary>
        /// Device pixels per WPF unit, read from the composition target in OnLoaded and 1.0 before
        /// that. At 144 DPI this is 1.5, so a 1024-unit width becomes 1536 pixels.
        /// </summary>
        public double DpiRatioX
        {
            get { return m_dpiRatioX; }
        }

        public double DpiRatioY
        {
            get { return m_dpiRatioY; }
        }

        public bool EnableRatioViewbox
        {
            get { return (bool)GetValue(EnableRatioViewboxProperty); }
            protected set
            {
                SetValue(EnableRatioViewboxProperty, value);
            }
        }

        public string FadingMessage
        {
            get { return (string)GetValue(FadingMessageProperty); }
            set { SetValue(FadingMessageProperty, value); }
        }

        public bool ForceFullscreen
        {
            get { return (bool)GetValue(ForceFullscreenPropertyKey.DependencyProperty); }
            protected set { SetValue(ForceFullscreenPropertyKey, value); }
        }

        public bool HasNoMinSize
        {
            get { return (bool)GetValue(HasNoMinSizeProperty); }
            protected set { SetValue(HasNoMinSizeProperty, value); }
        }

        /// <summary>
        /// Zero until the Loaded handler stores the window handle.
        /// </summary>
        public IntPtr Hwnd
        {
            get { return m_hwnd; }
        }

        /// <summary>
        /// Delegates to the monitor. Without a monitor the getter returns false and the setter does
        /// nothing.
        /// </summary>
        public bool IsDirty
        {
            get { return Monitor != null && Monitor.IsDirty; }
            set
            {
                if (Monitor != null)
                {
                    Monitor.IsDirty = value;
                }
            }
        }

        public bool IsFullscreen
        {
            get { return (bool)GetValue(IsFullscreenProperty); }
            set { SetValue(IsFullscreenProperty, value); }
        }

        public bool IsFullscreenVideo
        {
            get { return (bool)GetValue(IsFullscreenVideoProperty); }
            set { SetValue(IsFullscreenVideoProperty, value); }
        }

        public virtual bool IsHomePageVisible
        {
            get { return false; }
        }

        public bool IsTaskbarAutoHide
        {
            get { return (bool)GetValue(IsTaskbarAutoHideProperty); }
            set { SetValue(IsTaskbarAutoHideProperty, value); }
        }

        public IMonitor Monitor { get; private set; }

        public virtual List<PinnablePopup> PinnedPopups
        {
            get { return null; }
        }

        public IDatastoreProxy Proxy { get; private set; }

        public Screen Screen { get; private set; }

        public int ScreenMinimumHeight
        {
            get { return (int)GetValue(ScreenMinimumHeightPropertyKey.DependencyProperty); }
            protected set { SetValue(ScreenMinimumHeightPropertyKey, value); }
        }

        public int ScreenMinimumWidth
        {
            get { return (int)GetValue(ScreenMinimumWidthPropertyKey.DependencyProperty); }
            protected set { SetValue(ScreenMinimumWidthPropertyKey, value); }
        }

        public bool ShowTilesOnly
        {
            get { return (bool)GetValue(ShowTilesOnlyProperty); }
        }

        /// <summary>
        /// Returns the taskbar's layout slot, which is relative to its parent. With no taskbar the
        /// result is a zero-size rectangle at the origin, not Rect.Empty.
        /// </summary>
        public Rect TaskbarBounds
        {
            get
            {
                var result = new Rect();
                var taskbar = Taskbar;
                if (taskbar != null)
                {
                    result = LayoutInformation.GetLayoutSlot(taskbar);
                }
                return result;
            }
        }

        /// <summary>
        /// Only Taskbar and SimpleTaskbar report a dock. Any other element, or no taskbar at all,
        /// yields Dock.Top.
        /// </summary>
        public Dock TaskbarPosition
        {
            get
            {
                var taskbar = Taskbar;
                if (taskbar != null)
                {
                    var taskbarControl = taskbar as Taskbar.Taskbar;
                    if (taskbarControl != null)
                    {
                        return taskbarControl.DockPosition;
                    }
                    var simpleTaskbar = taskbar as SimpleTaskbar;
                    if (simpleTaskbar != null)
                    {
                        return simpleTaskbar.DockPosition;
                    }
                    return Dock.Top;
                }
                return Dock.Top;
            }
        }

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>
        /// The panel that receives page views. Views are added here the first time they become
        /// active.
        /// </summary>
        protected virtual Grid Canvas
        {
            get { return null; }
        }

        protected virtual Grid MasterGrid
        {
            get { return null; }
        }

        /// <summary>
        /// The element whose type decides TaskbarPosition and which receives ShowActivePage calls.
        /// </summary>
        protected virtual FrameworkElement Taskbar
        {
            get { return null; }
        }

        /// <summary>
        /// IModalHost members. This class provides no panels, and derived windows return the panels
        /// used for full and partial modal content.
        /// </summary>
        public virtual Panel GetModalPanel()
        {
            return null;
        }

        public virtual Panel GetPartialModalPanel()
        {
            return null;
        }

        public event EventHandler<IsFullscreenChangedEventArgs> IsFullscreenChanged;

        public event EventHandler<EventArgs> WindowStateChanged;

        /// <summary>
        /// Runs once for the type. It first reroutes WindowState through this class's coerce and
        /// change callbacks for every MonitorWindowBase. It then merges the taskbar auto-hide
        /// styles into application resources and reads WindowOverTaskbar from the UI configuration.
        /// An exception at any step skips the steps after it, and WindowOverTaskbar stays true
        /// unless the configuration read succeeded.
        /// </summary>
        static MonitorWindowBase()
        {
            WindowOverTaskbar = true;

            try
            {
                //Override the window state dependency property with new default values and callback.
                WindowStateProperty.OverrideMetadata(
                       typeof(MonitorWindowBase),
                       new FrameworkPropertyMetadata(
                           OnPropertyWindowStateChanged,
                           OnPropertyWindowStateCoerceValue));

                // The dictionary is merged into the application resources so its styles are
                // visible to every window. Without a current application it is loaded but not
                // merged.
                var taskbarStylesDictionary = Application.LoadComponent(new Uri("Lantedor.Platform.Windows.Controls;;;Component\\Taskbar\\TaskbarAutoHideStyle.xaml", UriKind.Relative)) as ResourceDictionary;
                if (Application.Current != null)
                {
                    Application.Current.Resources.MergedDictionaries.Add(taskbarStylesDictionary);
                }

                // The cast yields null when the current configuration is not a UI configuration,
                // and the default of true is then kept.
                var config = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
                if (config != null)
                {
                    WindowOverTaskbar = config.Presentation.WindowOverTaskbar;
                }
            }
            catch (Exception)
            {
                //I got triple exception in the cmd line reported as a BEX, let's bypass it for now.
            }
        }

        protected readonly ObservableCollection<MonitorNotification> m_notifications = new ObservableCollection<MonitorNotification>();
        private readonly Dictionary<IPage, FrameworkElement> m_attachedViews = new Dictionary<IPage, FrameworkElement>();
        private IntPtr m_hwnd;
        private bool m_wasHeightSet;
        private bool m_wasWidthSet;
        private double m_dpiRatioX = 1.0;
        private double m_dpiRatioY = 1.0;

        /// <summary>
        /// The Loaded and SourceInitialized handlers dereference Monitor and Workspace, so
        /// Initialize has to run before the window is shown. The notification subscription made
        /// here is removed in Dispose.
        /// </summary>
        public MonitorWindowBase()
        {
            FlowDirection = TLanguage.CultureFlowDirection;
            UseLayoutRounding = true;

            Loaded += OnLoaded;
            SourceInitialized += OnSourceInitialized;

            m_notifications.CollectionChanged += OnNotificationCollectionChanged;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the subscriptions to the monitor, the workspace and the notification
        /// collection, and forgets the page-to-view map. It does not close the window or remove
        /// views from Canvas.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeMonitor();
                UnsubscribeWorkspace();

                if (m_notifications != null)
                {
                    m_notifications.CollectionChanged -= OnNotificationCollectionChanged;
                }

                m_attachedViews.Clear();
            }
        }

        /// <summary>
        /// Each static property callback casts the sender and forwards to an instance method. Any
        /// other DependencyObject is ignored.
        /// </summary>
        private static void OnPropertyActiveViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as MonitorWindowBase;
            if (window != null)
            {
                window.OnActiveViewChanged(e.OldValue as FrameworkElement, e.NewValue as FrameworkElement);
            }
        }

        private static void OnPropertyFadingMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as MonitorWindowBase;
            if (window != null)
            {
                window.OnFadingMessageChanged();
            }
        }

        private static void OnPropertyForceFullscreenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as MonitorWindowBase;
            if (window != null)
            {
                window.OnForceFullscreenChanged();
            }
        }

        private static void OnPropertyHasNoMinSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as MonitorWindowBase;
            if (window != null)
            {
                window.OnHasNoMinSizeChanged();
            }
        }

        private static void OnPropertyIsFullscreenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as MonitorWindowBase;
            if (window != null)
            {
                window.OnIsFullscreenChanged();
            }
        }

        private static void OnPropertyIsFullscreenVideoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as MonitorWindowBase;
            if (window != null)
            {
                window.OnIsFullscreenVideoChanged();
            }
        }

        private static void OnPropertyShowTilesOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as MonitorWindowBase;
            if (window != null)
            {
                window.OnShowTilesOnlyChanged();
            }
        }

        /// <summary>
        /// Attached in Initialize only for the default monitor when the application's Wait
        /// parameter is positive. Turning Topmost on and straight off brings the window to the
        /// front once. The handler then removes itself, so it acts only on the first activation.
        /// </summary>
        private void OnActivated(object sender, EventArgs e)
        {
            if (Monitor.IsDefault)
            {
                Topmost = true;
                Topmost = false;
            }

            Activated -= OnActivated;
        }

        /// <summary>
        /// Forwards WindowState coercion to OnWindowStateCoerceValue. Non-WindowState values pass
        /// through unchanged.
        /// </summary>
        private static object OnPropertyWindowStateCoerceValue(DependencyObject d, object baseValue)
        {
            var window = d as MonitorWindowBase;
            if (window != null && baseValue is WindowState)
            {
                return window.OnWindowStateCoerceValue((WindowState)baseValue);
            }

            return baseValue;
        }

        private static void OnPropertyWindowStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as MonitorWindowBase;
            if (window != null)
            {
                window.OnWindowStateChanged((WindowState)e.OldValue, (WindowState)e.NewValue);
            }
        }

        #region Overrides of Window

        /// <summary>
        /// Activation makes this monitor the workspace's active monitor. That choice also decides
        /// which window non-default windows take as owner in OnSourceInitialized. The auto-hide
        /// binding needs the workspace options, so it is created here if initialization has not
        /// made it yet.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            Workspace.ActiveMonitor = Monitor;

            // Delay to ensure the TaskbarAutoHide binding is done
            if (GetBindingExpression(IsTaskbarAutoHideProperty) == null)
            {
                BindIsTaskbarAutoHideProperty();
            }
        }

        /// <summary>
        /// Closing any monitor window saves options and shuts down the whole application.
        /// SaveOptions writes only for the default, unassociated window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            SaveOptions();
            Application.Current.Shutdown();
        }

        protected virtual void OnFadingMessageChanged()
        {
        }

        protected virtual void OnForceFullscreenChanged()
        {
            CoerceValue(IsFullscreenProperty);
        }

        protected virtual void OnGlassWindowFrameUpdated()
        {
        }

        protected virtual void OnHasNoMinSizeChanged()
        {
        }

        /// <summary>
        /// ApplyWindowStyle(true) either goes fullscreen or returns to the state saved in
        /// m_windowState. The event carries the new value and whether this is the default monitor.
        /// Monitor must be set before the event is raised.
        /// </summary>
        protected virtual void OnIsFullscreenChanged()
        {
            ApplyWindowStyle(true);
            RefreshLayout();
            if (IsFullscreenChanged != null)
            {
                IsFullscreenChanged(this, new IsFullscreenChangedEventArgs(IsFullscreen, Monitor.IsDefault));
            }
        }

        protected virtual void OnIsFullscreenVideoChanged()
        {
            ApplyFullScreenVideo(IsFullscreenVideo);
            RefreshLayout();
        }

        /// <summary>
        /// Leaves the event unhandled and does not call the base implementation.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            e.Handled = false;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            e.Handled = false;
            // Acts only when maximized. While maximized, SetResizeMode forces CanMinimize, and the
            // shell's Win+arrow handling needs CanResize.
            if (WindowState == WindowState.Maximized
                    && (e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
                    && (Keyboard.IsKeyDown(Key.LWin) || Keyboard.IsKeyDown(Key.RWin)))
            {
                // Win+Down goes through Restore, which may turn off multi-monitor mode instead of
                // changing the state of this window.
                if (e.Key == Key.Down)
                {
                    // Win+Down handling
                    Restore();
                }
                else
                {
                    // Windows enables Win+Left/Right docking when ResizeMode is CanResize,
                    // so we have to set it to CanResize before sending Win+Left/Right.
                    ResizeMode = ResizeMode.CanResize;

                    // Restore Win+Left/Right functionality
                    INPUT inputWinDown = new INPUT { Type = INPUT_Flags.INPUT_KEYBOARD, Data = { Keyboard = new KEYBDINPUT() { Vk = (ushort)VirtualKeyShort.LWIN } } };
                    // A synthetic LWin key and the pressed arrow are sent so the shell applies its
                    // own left or right docking now that ResizeMode allows it.
                    INPUT inputMoveKey = new INPUT { Type = INPUT_Flags.INPUT_KEYBOARD, Data = { Keyboard = new KEYBDINPUT() { Vk = e.Key == Key.Left ? (ushort)VirtualKeyShort.LEFT : (ushort)VirtualKeyShort.RIGHT } } };
                    INPUT[] inputs = { inputWinDown, inputMoveKey };
                    // The count 2 matches the two-element array, and the last argument is the size
                    // of a single INPUT structure.
                    WindowsAPI.SendInput(2, inputs, Marshal.SizeOf(typeof(INPUT)));
                }

                // Marked handled only for the three combinations treated here. Every other key-up
                // stays unhandled.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs at the end of the Loaded handler. With ForceFullscreen set, IsFullscreen is coerced
        /// to true, so ApplyWindowStyle(false) takes its fullscreen branch.
        /// </summary>
        protected virtual void OnLoaded()
        {
            if (ForceFullscreen)
            {
                ApplyWindowStyle(false);
            }

            RefreshLayout();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            e.Handled = false;
        }

        /// <summary>
        /// Any mouse press inside the window marks its monitor as active before child elements see
        /// the press.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (Workspace != null)
            {
                Workspace.ActiveMonitor = Monitor;
            }
            base.OnPreviewMouseDown(e);
        }

        /// <summary>
        /// Non-default monitor windows may not be Normal: Normal becomes Maximized, while Minimized
        /// and Maximized pass through unchanged. Before Initialize sets Monitor, every value
        /// passes.
        /// </summary>
        private WindowState OnWindowStateCoerceValue(WindowState value)
        {
            if (Monitor != null && !Monitor.IsDefault
                    && value == WindowState.Normal)
            {
                return WindowState.Maximized;
            }

            return value;
        }

        protected virtual void OnWindowStateChanged()
        {
        }

        /// <summary>
        /// The steps run in this order. Geometry is restored on Maximized to Normal, resize mode
        /// and style are updated, and the layout is refreshed unless minimized. The state is then
        /// pushed to all monitor windows, the event is raised, and the previous state is recorded
        /// for the next change.
        /// </summary>
        private void OnWindowStateChanged(WindowState previousState, WindowState newState)
        {
            if (previousState == WindowState.Maximized && newState == WindowState.Normal)
            {
                // Only this transition repositions the window to its cached normal geometry. Other
                // transitions leave the position to Windows.
                RestoreWindow();
            }

            UpdateMaximizedState();
            if (WindowState != WindowState.Minimized)
            {
                RefreshLayout();
            }

            // Workspace.Monitors includes this window, which receives its own current state. The
            // flag stops each receiving window from pushing the state on again.
            if (!m_isApplyingWindowState && Workspace != null)
            {
                foreach (var monitor in Workspace.Monitors)
                {
                    var window = monitor.Window as MonitorWindowBase;
                    if (window != null)
                    {
                        window.SetInternalWindowState(WindowState);
                    }
                }
            }

            if (WindowStateChanged != null)
            {
                WindowStateChanged(this, EventArgs.Empty);
            }

            // SetResizeMode still forces CanMinimize for non-default monitors, so CanResize takes
            // effect only on the default window.
            if (WindowState != WindowState.Maximized)
            {
                SetResizeMode(ResizeMode.CanResize);
                if (!IsGlassEnabled)
                {
                    WindowStyle = WindowStyle.SingleBorderWindow;
                }
            }

            // Updated after UpdateMaximizedState has run, so that method sees the state that was
            // just left.
            m_previousWindowState = WindowState;
            OnWindowStateChanged();
        }


        /// <summary>
        /// Meant as a mouse-down handler for a drag area. A single left click releases mouse
        /// capture on the sender and starts DragMove. A double click toggles between maximized and
        /// restored. Nothing happens in fullscreen or fullscreen video, because CanMoveWindow
        /// returns false.
        /// </summary>
        protected void OnWindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CanMoveWindow())
            {
                if (e.ClickCount < 2)
                {
                    if (e.ChangedButton == MouseButton.Left)
                    {
                        ((UIElement)sender).ReleaseMouseCapture();
                        // Capture is released first because DragMove needs the left button pressed
                        // and the mouse not held by another element.
                        DragMove();
                    }
                }
                else
                {
                    if (e.ChangedButton == MouseButton.Left)
                    {
                        var window = Window.GetWindow(this);
                        if (window != null)
                        {
                            if (window.WindowState == WindowState.Normal)
                            {
                                Maximize();
                                e.Handled = true;
                            }
                            else if (window.WindowState == WindowState.Maximized)
                            {
                                Restore();
                                e.Handled = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dropping a normal window while its top is at 0 and the cursor is on screen row 0
        /// maximizes it. This mimics snapping to the top edge. GetCursorPos reports screen pixels.
        /// </summary>
        protected void OnWindowMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (WindowState != WindowState.Maximized && !IsFullscreen && !IsFullscreenVideo)
            {
                if (Top == 0)
                {
                    POINT point = new POINT();
                    WindowsAPI.GetCursorPos(ref point);
                    if (point.Y == 0)
                    {
                        WindowState = WindowState.Maximized;
                    }
                }
            }
        }

        /// <summary>
        /// The handler unsubscribes itself, so it runs once. LoadOptions runs before
        /// ForceFullscreen is applied, so a forced fullscreen wins over the restored
        /// IsMultipleMonitor and state. Taskbar option callbacks are registered last.
        /// </summary>
        protected virtual void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
        {
            UnsubscribeWorkspace();

            LoadOptions();
            BindIsTaskbarAutoHideProperty();

            var app = Application.Current as WorkspaceApplication;
            if (app != null && app.Parameters.ForceFullscreen == true)
            {
                ForceFullscreen = true;
            }

            RegisterOptions();
        }

        /// <summary>
        /// Page views are hidden rather than removed, so Canvas keeps one child per visited page.
        /// m_attachedViews tracks these views until their page is removed. Custom pages keep their
        /// own DataContext, and other views get the monitor context.
        /// </summary>
        private void OnActiveViewChanged(FrameworkElement previousView, FrameworkElement newView)
        {
            if (Taskbar != null)
            {
                var taskbarControl = Taskbar as Taskbar.Taskbar;
                if (taskbarControl != null)
                {
                    taskbarControl.ShowActivePage();
                }

                var simpleTaskbar = Taskbar as SimpleTaskbar;
                if (simpleTaskbar != null)
                {
                    simpleTaskbar.ShowActivePage();
                }
            }

            if (previousView != null)
            {
                previousView.Visibility = Visibility.Hidden;
            }

            if (m_bindedView != null)
            {
                m_bindedView.DataContext = null;
                m_bindedView = null;
            }

            if (newView != null)
            {
                // The page is read from the monitor at the moment of the change. If it is null,
                // the view is still shown but not tracked, so page removal cannot later detach it.
                var page = Monitor.ActivePage;
                var isCustomPage = page is ICustomPage;
                if (!isCustomPage)
                {
                    m_bindedView = newView;
                    m_bindedView.DataContext = DataContext;
                }

                newView.Visibility = Visibility.Visible;
                if (!Canvas.Children.Contains(newView))
                {
                    // A WPF element can have only one parent panel, so the view is detached from
                    // wherever it currently is before being added to Canvas.
                    DisconnectView(newView);
                    Canvas.Children.Add(newView);
                    if (page != null
                            && !m_attachedViews.ContainsKey(page))
                    {
                        m_attachedViews.Add(page, newView);
                    }
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The handle is created by now. The DPI ratios come from the device transform, so at
            // 120 DPI both M11 and M22 are 1.25.
            m_hwnd = new WindowInteropHelper(this).Handle;
            PresentationSource presentationSource = PresentationSource.FromVisual(this);
            if(presentationSource != null)
            {
                CompositionTarget compositionTarget = presentationSource.CompositionTarget;
                if(compositionTarget != null)
                {
                    Matrix transformToDevice = compositionTarget.TransformToDevice;
                    m_dpiRatioX = transformToDevice.M11;
                    m_dpiRatioY = transformToDevice.M22;
                }
            }

            // AssociatedMonitor is an index into Screen.AllScreens. An index past the end skips
            // the screen binding, but the window is still maximized.
            if (AssociatedMonitor != null)
            {
                var screens = System.Windows.Forms.Screen.AllScreens;
                if (AssociatedMonitor < screens.Length)
                {
                    BindWindowToScreen(screens[(int)AssociatedMonitor], true);
                }

                WindowState = WindowState.Maximized;
            }
            else
            {
                // Tag the window with the screen, in case of minimized window.
                BindWindowToScreen(Screen, !Monitor.IsDefault);
            }

            // Non-default windows get their normal rectangle and maximized position set to their
            // screen's working area, shown without activation. Restoring them therefore keeps them
            // on that screen.
            if (!Monitor.IsDefault)
            {
                var workingArea = Screen.WorkingArea;

                WINDOWPLACEMENT currentPlacement = new WINDOWPLACEMENT();
                // SetWindowPlacement requires the length field to hold the structure size.
                currentPlacement.length = (uint)Marshal.SizeOf(typeof(WINDOWPLACEMENT));

                RECT area = new RECT(workingArea.Left, workingArea.Top, workingArea.Right, workingArea.Bottom);
                currentPlacement.rcNormalPosition = area;
                currentPlacement.ptMaxPosition = new POINT(area.left, area.top);
                currentPlacement.showCmd = (uint)ShowWindowStyle.SW_SHOWNA;
                WindowsAPI.SetWindowPlacement(m_hwnd, ref currentPlacement);

                Action localAction = delegate
                {
                    BindWindowToScreen(Screen, !Monitor.IsDefault);
                };
                // Queued on the dispatcher so the screen binding is applied again after the
                // current Loaded processing and the placement change have run.
                this.Dispatcher.BeginInvoke(localAction);
            }

            OnLoaded();
        }

        /// <summary>
        /// Views of removed pages are detached from their panel and forgotten. Pages that never had
        /// a tracked view are skipped.
        /// </summary>
        private void OnMonitorPageRemoved(object sender, PageRemovedEventArgs e)
        {
            foreach (IPage page in e.Pages)
            {
                FrameworkElement view;
                if (m_attachedViews.TryGetValue(page, out view))
                {
                    DisconnectView(view);
                    m_attachedViews.Remove(page);
                }
            }
        }

        protected virtual void OnNotificationCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Registered for the TaskbarDockPosition and TaskbarAutoHide options. Either change only
        /// triggers a layout refresh.
        /// </summary>
        private void OnPropertyTaskbarOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RefreshLayout();
        }

        private void OnShowTilesOnlyChanged()
        {
            RefreshLayout();
        }

        /// <summary>
        /// SourceInitialized is the first point at which the HWND exists, so the window-procedure
        /// hook is installed here.
        /// </summary>
        private void OnSourceInitialized(object sender, EventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            var source = HwndSource.FromHwnd(hwnd);
            if (source != null)
            {
                source.AddHook(WindowProc);

                if (!Monitor.IsDefault)
                {
                    // This needs Workspace.ActiveMonitor to have a window with a handle.
                    // Non-default windows are therefore created after the active monitor's window.
                    IntPtr primaryWindow = Workspace.ActiveMonitor.Window.GetHandle();

                    // When we specify an owner window, the other window always stays front of its owner window (never in background). 
                    // If the owner window is activated, the other one bounces to front of new owner.
                    WindowsAPI.SetWindowLong(hwnd, (int)WindowLongFlags.GWL_HWNDPARENT, primaryWindow.ToInt32());
                }
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Adding raises CollectionChanged, which reaches the virtual
        /// OnNotificationCollectionChanged hooked in the constructor.
        /// </summary>
        public virtual void AddNotification(MonitorNotification notification)
        {
            m_notifications.Add(notification);
        }

        /// <summary>
        /// Copies owner, size and fullscreen state to the window that replaces another.
        /// ApplyWindowStyle(false) then goes fullscreen, or requests Normal, which coercion turns
        /// into Maximized for a non-default monitor. Both windows then lay out again.
        /// </summary>
        public static void SwitchMonitorWindows(MonitorWindowBase oldWindow, MonitorWindowBase newWindow)
        {
            newWindow.Owner = oldWindow.Owner;
            newWindow.Height = oldWindow.Height;
            newWindow.Width = oldWindow.Width;

            var fullscreen = oldWindow.IsFullscreen;
            // SetCurrentValue keeps any binding on IsFullscreen, whereas a plain set would replace
            // the binding to IsMultipleMonitor.
            newWindow.SetCurrentValue(IsFullscreenProperty, fullscreen);
            newWindow.ApplyWindowStyle(false);

            newWindow.RefreshLayout();
            oldWindow.RefreshLayout();
        }

        public virtual void AddPinnedPopup(PinnablePopup popup)
        {
        }

        /// <summary>
        /// With restore true, leaving fullscreen returns to m_windowState, and a maximized state is
        /// first placed on the screen it was on before fullscreen. With restore false, Normal is
        /// requested. For example, after Maximize then fullscreen, turning fullscreen off fills the
        /// earlier screen and maximizes again.
        /// </summary>
        public void ApplyWindowStyle(bool restore)
        {
            if (IsFullscreen)
            {
                SetWindowToFullScreen();
            }
            else
            {
                if (restore)
                {
                    if (m_windowState == WindowState.Maximized)
                    {
                        BindWindowToScreen(m_screenBeforeFullscreen ?? Screen, true);
                    }

                    WindowState = m_windowState;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }
            }
        }

        /// <summary>
        /// The minimum size is capped at 1024 by 768. A 1920x1040 working area gives 1024x768, and
        /// an 800x570 one gives 800x570. With fill set, the window is moved in device pixels onto
        /// the working area, or onto the full bounds when fullscreen over the taskbar. Before
        /// Loaded, m_hwnd is zero, so callers pass fill false.
        /// </summary>
        public void BindWindowToScreen(Screen screen, bool fill)
        {
            var workingArea = screen.WorkingArea;
            var totalArea = screen.Bounds;

            ScreenMinimumWidth = workingArea.Width >= 1024 ? 1024 : workingArea.Width;
            ScreenMinimumHeight = workingArea.Height >= 768 ? 768 : workingArea.Height;

            if (fill)
            {
                if (WindowOverTaskbar && IsFullscreen)
                {
                    workingArea = totalArea;
                }

                WindowsAPI.SetWindowPos(
                    m_hwnd,
                    IntPtr.Zero,
                    workingArea.Left,
                    workingArea.Top,
                    workingArea.Width,
                    workingArea.Height,
                    (uint)SetWindowPosFlags.SWP_NOACTIVATE);
            }
        }

        public virtual PinnablePopup GetPinnablePopup(Guid uniqueId)
        {
            return null;
        }

        public ImageSource GetScreenshot()
        {
            return GetScreenshot(RenderSize);
        }

        /// <summary>
        /// The window is rendered at its WPF size and 96 DPI, then scaled by the size that
        /// DrawUtil.SizeRectWithConstantAspectRatio returns for desiredSize. The bitmap is frozen,
        /// so other threads can read it.
        /// </summary>
        public virtual ImageSource GetScreenshot(Size desiredSize)
        {
            var windowSize = RenderSize;

            // The BitmapSource is created with the exact height and width of the Window
            var rtb = new RenderTargetBitmap((int)windowSize.Width, (int)windowSize.Height, 96, 96, PixelFormats.Default);
            rtb.Render(this);

            var currentSize = new Size(rtb.Width, rtb.Height);
            var newSize = DrawUtil.SizeRectWithConstantAspectRatio(currentSize, desiredSize);

            var scaleTransform = new ScaleTransform(newSize.Width / rtb.Width, newSize.Height / rtb.Height);
            TransformedBitmap scaledBitmap = new TransformedBitmap(rtb, scaleTransform);
            scaledBitmap.Freeze();
            return scaledBitmap;
        }

        public virtual void HideHomePage()
        {
        }

        /// <summary>
        /// This must run before the window is shown. The screen handle, DataContext, subscriptions
        /// and bindings all come from its arguments. DataContext becomes the monitor context, which
        /// is the source of every "ActivePage.*" binding.
        /// </summary>
        public virtual void Initialize(IWorkspace workspace, IMonitor monitor, Screen screen)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            Guard.ArgumentNotNull(monitor, "monitor");
            Guard.ArgumentNotNull(screen, "screen");
            Workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;
            Monitor = monitor;
            Screen = screen;
            m_monitorPtr = new IntPtr(screen.GetHashCode());

            Proxy = Workspace.Proxy;

            DataContext = monitor.Context;

            SubscribeWorkspace();
            SubscribeMonitor();

            var isDefault = monitor.IsDefault;

            ShowInTaskbar = isDefault;

            var app = Application.Current as WorkspaceApplication;
            if (app != null)
            {
                // The monitor index and initial size are read only when fullscreen is not forced.
                // A parse failure is swallowed, so a valid width with an invalid height sets only
                // the width.
                if (app.Parameters.ForceFullscreen != true)
                {
                    if (app.Parameters.Monitor.HasValue)
                    {
                        AssociatedMonitor = app.Parameters.Monitor.Value;
                    }

                    try
                    {
                        if (!string.IsNullOrEmpty(app.Parameters.InitialWidth))
                        {
                            Width = double.Parse(app.Parameters.InitialWidth);
                            // These flags later make LoadOptions keep the command-line size and
                            // skip restoring the saved state.
                            m_wasWidthSet = true;
                        }

                        if (!string.IsNullOrEmpty(app.Parameters.InitialHeight))
                        {
                            Height = double.Parse(app.Parameters.InitialHeight);
                            m_wasHeightSet = true;
                        }
                    }
                    catch
                    {
                    }
                }
                if (Monitor.IsDefault && app.Parameters.Wait > 0)
                {
                    Activated += OnActivated;
                }
            }

            // An associated monitor is bound in OnLoaded. Otherwise only the minimum size is
            // derived here, with no move, because no handle exists yet.
            if (!AssociatedMonitor.HasValue)
            {
                BindWindowToScreen(screen, false);
            }
            BindActiveViewProperty();
            BindIsFullscreenProperty();
            BindShowTilesOnly();
            // WmGetMinMaxInfo reads this to decide whether to set a minimum track size.
            HasNoMinSize = Workspace.MonitorHasNoMinSize;
            var uiConfig = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (uiConfig != null)
            {
                EnableRatioViewbox = uiConfig.Presentation.EnableRatioViewbox && HasNoMinSize;
            }
        }

        /// <summary>
        /// Recording m_windowState makes a later exit from fullscreen return to maximized. Minimize
        /// does not record the state.
        /// </summary>
        public void Maximize()
        {
            WindowState = WindowState.Maximized;
            m_windowState = WindowState.Maximized;
        }

        public void Minimize()
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Only the first notification with a matching id is removed. The method returns right
        /// after Remove, so the enumeration does not continue over the changed collection.
        /// </summary>
        public virtual bool RemoveNotification(Guid notificationId)
        {
            foreach (var notification in m_notifications)
            {
                if (notification.Id == notificationId)
                {
                    m_notifications.Remove(notification);
                    
                    return true;
                }
            }
            return false;
        }

        public virtual void RemovePinnedPopup(PinnablePopup popup)
        {
        }

        /// <summary>
        /// In multi-monitor mode this turns off the workspace flag, which through the IsFullscreen
        /// binding ends fullscreen and restores m_windowState. Otherwise the window goes to Normal,
        /// which coercion turns into Maximized on non-default monitors.
        /// </summary>
        public void Restore()
        {
            if (Workspace != null && Workspace.IsMultipleMonitor)
            {
                Workspace.IsMultipleMonitor = false;
            }
            else
            {
                WindowState = WindowState.Normal;
                m_windowState = WindowState.Normal;
            }
        }

        public void ShowHomePage()
        {
            ShowHomePage(HomePageSection.Tasks);
        }

        public virtual void ShowHomePage(HomePageSection section)
        {
        }

        public virtual void ShowPinnedPopup(PinnablePopup popup)
        {
        }
        #endregion

        /// <summary>
        /// Gives code in the same assembly read access to the current glass margin.
        /// </summary>
        internal Thickness GetGlasshMargin()
        {
            return GlassMargin;
        }

        /// <summary>
        /// PerformDragMove and the title-bar handler use this to block moving in fullscreen and
        /// fullscreen video.
        /// </summary>
        protected virtual bool CanMoveWindow()
        {
            return !IsFullscreen && !IsFullscreenVideo;
        }

        /// <summary>
        /// Both rectangles stay Rect.Empty, and the method returns false, when there is no monitor
        /// handle or GetMonitorInfo fails. On success the rectangles are in device pixels.
        /// </summary>
        protected bool GetScreenInfo(out Rect bounds, out Rect workingArea)
        {
            bounds = Rect.Empty;
            workingArea = Rect.Empty;

            if (m_monitorPtr != IntPtr.Zero)
            {
                var monitorInfo = new MONITORINFO();
                if (WindowsAPI.GetMonitorInfo(m_monitorPtr, monitorInfo))
                {
                    var boundsRect = monitorInfo.rcMonitor.Rect;
                    bounds = new Rect(boundsRect.X, boundsRect.Y, boundsRect.Width, boundsRect.Height);

                    var workingAreaRect = monitorInfo.rcWork.Rect;
                    workingArea = new Rect(workingAreaRect.X, workingAreaRect.Y, workingAreaRect.Width, workingAreaRect.Height);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ForceFullscreen overrides any requested value. Otherwise the requested value passes
        /// through.
        /// </summary>
        protected bool OnIsFullscreenCoerceValue(bool booleanValue)
        {
            if (ForceFullscreen)
            {
                return true;
            }

            return booleanValue;
        }

        protected virtual void RefreshLayout()
        {
        }

        /// <summary>
        /// Only the default, unassociated window writes, matching what LoadOptions reads. When
        /// fullscreen or minimized it stores m_windowState, so the stored state is never Minimized.
        /// Whenever it is not in a plain Normal state it stores the cached normal geometry. For
        /// example, closing while maximized saves Maximized with the last normal rectangle.
        /// </summary>
        protected virtual void SaveOptions()
        {
            if (Monitor.IsDefault)
            {
                if (!AssociatedMonitor.HasValue)
                {
                    var options = Workspace.Options["Window"];
                    if (options != null)
                    {
                        options["IsMultipleMonitor"] = IsFullscreen;
                        if (IsFullscreen || WindowState == WindowState.Minimized)
                        {
                            options["WindowState"] = m_windowState;
                        }
                        else
                        {
                            options["WindowState"] = WindowState;
                        }

                        if (IsFullscreen || WindowState != WindowState.Normal)
                        {
                            options["WindowLeft"] = m_windowLeft;
                            options["WindowTop"] = m_windowTop;
                            options["WindowHeight"] = m_windowHeight;
                            options["WindowWidth"] = m_windowWidth;
                        }
                        else
                        {
                            options["WindowLeft"] = Left;
                            options["WindowTop"] = Top;
                            options["WindowHeight"] = Height;
                            options["WindowWidth"] = Width;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is the receiving side of the state broadcast. Non-default windows ignore Normal and
        /// follow Minimized and Maximized. The flag is reset in finally, so an exception cannot
        /// leave this window ignoring later broadcasts.
        /// </summary>
        private void SetInternalWindowState(WindowState windowState)
        {
            if (Monitor == null
                    || Monitor.IsDefault
                    || windowState != WindowState.Normal)
            {
                try
                {
                    m_isApplyingWindowState = true;

                    WindowState = windowState;
                    if (!Monitor.IsDefault
                            && windowState == WindowState.Maximized)
                    {
                        RestoreWindow();
                    }
                }
                finally
                {
                    m_isApplyingWindowState = false;
                }
            }
        }

        /// <summary>
        /// The requested mode applies only to the default monitor while not maximized. For example,
        /// CanResize on a maximized default window becomes CanMinimize.
        /// </summary>
        protected void SetResizeMode(ResizeMode resizeMode)
        {
            if ((Monitor != null && !Monitor.IsDefault)
                    || WindowState == WindowState.Maximized)
            {
                resizeMode = ResizeMode.CanMinimize;
            }

            ResizeMode = resizeMode;
        }

        /// <summary>
        /// Records the current screen, leaves Maximized first so maximizing again takes the new
        /// limits from WM_GETMINMAXINFO, then positions and maximizes on Screen. Errors are traced
        /// rather than thrown, and the guard is reset in finally.
        /// </summary>
        protected virtual void SetWindowToFullScreen()
        {
            if (m_settingToFullscreen)
            {
                return;
            }

            try
            {
                m_settingToFullscreen = true;

                Rect bounds;
                Rect workingArea;
                GetScreenInfo(out bounds, out workingArea);

                var windowInteropHelper = new WindowInteropHelper(this);
                var hwnd = windowInteropHelper.EnsureHandle();

                // Screen.FromHandle returns the screen that holds the largest part of the window,
                // which ApplyWindowStyle uses later when fullscreen ends.
                m_screenBeforeFullscreen = Screen.FromHandle(hwnd);

                if (WindowState == WindowState.Maximized)
                {
                    WindowState = WindowState.Normal;
                }

                BindWindowToScreen(Screen, true);
                WindowState = WindowState.Maximized;

                // With standard window mode
                if (!AssociatedMonitor.HasValue)
                {
                    SetResizeMode(ResizeMode.NoResize);
                }

                if (!IsGlassEnabled)
                {
                    WindowStyle = WindowStyle.None;
                }
            }
            catch (Exception ex)
            {
                ApplicationDiagnostic.Trace("Error occured while during SetWindowToFullScreen", ex);
            }
            finally
            {
                m_settingToFullscreen = false;
            }
        }

        /// <summary>
        /// Page removal is needed so views of removed pages are detached from Canvas.
        /// UnsubscribeMonitor undoes this in Dispose.
        /// </summary>
        protected virtual void SubscribeMonitor()
        {
            if (Monitor != null)
            {
                Monitor.Pages.PageRemoved += OnMonitorPageRemoved;
            }
        }

        protected virtual void UnsubscribeMonitor()
        {
            if (Monitor != null)
            {
                Monitor.Pages.PageRemoved -= OnMonitorPageRemoved;
            }
        }

        /// <summary>
        /// Deferred through the dispatcher so the canvas has finished layout before its position is
        /// measured.
        /// </summary>
        protected void AsyncUpdateGlassWindowFrame(FrameworkElement mainCanvas)
        {
            Dispatcher.BeginInvoke(new Action(() =>
                   {
                       UpdateGlassWindowFrame(mainCanvas);
                   }));
        }

        /// <summary>
        /// The glass margin is the distance in device pixels from each client-rect edge to the
        /// canvas. For example, at a ratio of 1.5, a canvas starting at 10 units gives a left
        /// margin of 15. A canvas ending at 1270 units in a 1920-pixel client area gives a right
        /// margin of 1920 - 1905 = 15.
        /// </summary>
        protected void UpdateGlassWindowFrame(FrameworkElement mainCanvas)
        {
            // If we can't render content, we should not try to expand the aero frame.
            if (mainCanvas != null && mainCanvas.IsVisible && mainCanvas.IsLoaded && WindowState != WindowState.Minimized)
            {
                mainCanvas.UpdateLayout();
                Point topLeftFrameInWpfUnits = mainCanvas.PointToScreen(new Point(0, 0));
                Point bottomRightFrameInWpfUnits = mainCanvas.PointToScreen(new Point(mainCanvas.ActualWidth, mainCanvas.ActualHeight));

                // PointToScreen followed by PointFromScreen turns canvas corners into this
                // window's coordinates in WPF units. They are then scaled to pixels.
                topLeftFrameInWpfUnits = PointFromScreen(topLeftFrameInWpfUnits);
                bottomRightFrameInWpfUnits = PointFromScreen(bottomRightFrameInWpfUnits);

                var windowRect = new RECT();
                WindowsAPI.GetClientRect(m_hwnd, ref windowRect);
                Thickness margin = new Thickness();
                margin.Left = windowRect.left + topLeftFrameInWpfUnits.X * m_dpiRatioX;
                margin.Top = windowRect.top + topLeftFrameInWpfUnits.Y * m_dpiRatioY;
                margin.Right = windowRect.right - bottomRightFrameInWpfUnits.X * m_dpiRatioX;
                margin.Bottom = windowRect.bottom - bottomRightFrameInWpfUnits.Y * m_dpiRatioY;
                // In a plain normal window each side grows by one pixel and is kept at least zero.
                if(IsFullscreen == false && WindowState == WindowState.Normal)
                {
                    margin.Left = Math.Max(0, margin.Left + 1);
                    margin.Right = Math.Max(0, margin.Right + 1);
                    margin.Top = Math.Max(0, margin.Top + 1);
                    margin.Bottom = Math.Max(0, margin.Bottom + 1);
                }
                GlassMargin = margin;

                OnGlassWindowFrameUpdated();
                WindowsAPI.RedrawWindow(m_hwnd, IntPtr.Zero, IntPtr.Zero, 1);
            }

            // Always reset back to false, even if we don't update teh glass window frame
            m_updateGlassWindowFrame = false;
        }

        /// <summary>
        /// Any state other than Normal allows only minimizing and, without glass, drops the border.
        /// Normal gets a single border without glass. Coming from Maximized into Normal turns
        /// resizing back on, though SetResizeMode still limits non-default windows.
        /// </summary>
        protected virtual void UpdateMaximizedState()
        {
            if (WindowState != WindowState.Normal)
            {
                SetResizeMode(ResizeMode.CanMinimize);
                if (!IsGlassEnabled)
                {
                    WindowStyle = WindowStyle.None;
                }
            }
            else
            {
                if (!IsGlassEnabled)
                {
                    WindowStyle = WindowStyle.SingleBorderWindow;
                }
            }

            var unMaximized = m_previousWindowState == WindowState.Maximized;
            if (unMaximized
                    && WindowState == WindowState.Normal)
            {
                SetResizeMode(ResizeMode.CanResize);
            }
        }

        private static object OnPropertyIsFullscreenCoerceValue(DependencyObject d, object baseValue)
        {
            var window = d as MonitorWindowBase;
            if (window != null && baseValue is bool)
            {
                return window.OnIsFullscreenCoerceValue((bool)baseValue);
            }

            return baseValue;
        }

        // Handlings updating the window state to reflect maximized window using work area size
        // We need to have the WM_GETMINMAXINFO to determine the size limits to set for that window
        // ref: http://blogs.msdn.com/b/llobo/archive/2006/08/28/maximizing-window-_2800_with-windowstyle_3d002700_none_2700_-and-windowstate_3d00_maximized_2900_-on-a-multi-_2800_secondary-2900_-display-monitor.aspx
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The hook always returns zero. It marks as handled only WM_GETMINMAXINFO, and WM_SIZE
            // while fullscreen. Everything else also goes to WPF's own processing.
            switch ((Msg)msg)
            {
                case Msg.WM_GETMINMAXINFO:
                    this.WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                case Msg.WM_ENTERSIZEMOVE:
                    // For example, a 900-unit-wide window on a screen with a 1024 minimum sets the
                    // flag, so the glass frame is recalculated when the move ends.
                    if (ActualWidth < ScreenMinimumWidth
                       || ActualHeight < ScreenMinimumHeight)
                    {
                        m_updateGlassWindowFrame = true;
                    }
                    break;
                case Msg.WM_EXITSIZEMOVE:
                    // Only a non-maximized end of a move or resize updates the cached geometry,
                    // and SaveSizeAndPosition further limits this to the default window in Normal.
                    if (WindowState != WindowState.Maximized)
                    {
                        SaveSizeAndPosition();
                    }

                    if (m_updateGlassWindowFrame)
                    {
                        UpdateGlassWindowFrame(MasterGrid);
                    }
                    break;
                case Msg.WM_SIZE:
                    // wParam 0 is SIZE_RESTORED. A fullscreen window that gets restored is put
                    // back into fullscreen, and the message is not passed on.
                    int i = wParam.ToInt32();
                    if (i == 0)
                    {
                        if (IsFullscreen)
                        {
                            SetWindowToFullScreen();
                            handled = true;
                        }
                    }
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Fills the maximize and minimum-track limits in the MINMAXINFO that lParam points to,
        /// then writes the structure back. A non-default window, or a fullscreen window not yet
        /// maximized, uses the screen from Initialize. Otherwise the nearest monitor to the window
        /// is used.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Get placement for the main thread monitor
            WINDOWPLACEMENT currentPlacement = new WINDOWPLACEMENT();
            currentPlacement.length = (uint)System.Runtime.InteropServices.Marshal.SizeOf(currentPlacement);
            WindowsAPI.GetWindowPlacement(hwnd, ref currentPlacement);

            IntPtr monitor;
            if ((WindowState != WindowState.Maximized && Screen != null && IsFullscreen) || !Monitor.IsDefault)
            {
                monitor = new IntPtr(Screen.GetHashCode());
            }
            else
            {
                monitor = WindowsAPI.MonitorFromWindow(hwnd, MonitorFromWindow.MONITOR_DEFAULTTONEAREST);
            }

            if (monitor != IntPtr.Zero)
            {
                // Adjust the maximized size and position to fit the work area of the correct monitor
                MONITORINFO monitorInfo = new MONITORINFO();
                WindowsAPI.GetMonitorInfo(monitor, monitorInfo);
                var rcWork = monitorInfo.rcWork;
                var rcMonitor = monitorInfo.rcMonitor;
                // When fullscreen over the taskbar, the whole monitor rectangle is used, giving
                // offset 0 and full monitor size.
                if (WindowOverTaskbar && IsFullscreen)
                {
                    rcWork = rcMonitor;
                }

                // Calculate absolute offset
                mmi.ptMaxPosition.X = Math.Abs(rcWork.left - rcMonitor.left);
                mmi.ptMaxPosition.Y = Math.Abs(rcWork.top - rcMonitor.top);

                int monitorWidth = Math.Abs(rcMonitor.right - rcMonitor.left);
                int workWidth = Math.Abs(rcWork.right - rcWork.left);

                int workHeight = Math.Abs(rcWork.bottom - rcWork.top);

                // Set size of maximized window to not overlap the taskbar
                mmi.ptMaxSize.X = Math.Min(workWidth, monitorWidth);
                mmi.ptMaxSize.Y = workHeight;

                // The minimum is converted to pixels. For example, 1024 at a ratio of 1.25 gives
                // 1280.
                if (!HasNoMinSize)
                {
                    mmi.ptMinTrackSize.X = (int)(ScreenMinimumWidth * m_dpiRatioX);
                    mmi.ptMinTrackSize.Y = (int)(ScreenMinimumHeight * m_dpiRatioY);
                }
            }

            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Turning video off applies the state saved when it was turned on. The fullscreen-video
        /// change handler then refreshes the layout.
        /// </summary>
        private void ApplyFullScreenVideo(bool isFullScreenVideo)
        {
            if (isFullScreenVideo)
            {
                SetWindowToFullscreenVideo();
            }
            else
            {
                WindowState = m_windowStateBeforeFullScreenVideo;
            }
        }

        /// <summary>
        /// There is no Source, so the path resolves against DataContext, the monitor context set in
        /// Initialize.
        /// </summary>
        private void BindActiveViewProperty()
        {
            Binding binding = new Binding
            {
                Path = new PropertyPath("ActivePage.View")
            };

            binding.Mode = BindingMode.OneWay;
            SetBinding(ActiveViewProperty, binding);
            BindingExpression expression = GetBindingExpression(ActiveViewProperty);
        }

        /// <summary>
        /// One-way, so the window never writes IsMultipleMonitor. Restore changes the workspace
        /// flag instead, and the binding then updates IsFullscreen.
        /// </summary>
        private void BindIsFullscreenProperty()
        {
            Binding isFullscreenBinding = new Binding
            {
                Source = Workspace,
                Path = new PropertyPath(Lantedor.Workspace.Workspace.IsMultipleMonitorProperty)
            };
            isFullscreenBinding.Mode = BindingMode.OneWay;
            SetBinding(IsFullscreenProperty, isFullscreenBinding);
            BindingExpression expression = GetBindingExpression(IsFullscreenProperty);
        }

        /// <summary>
        /// Combines, through MultiBooleanOrConverter, the Visuals TaskbarAutoHide option (only when
        /// that option exists) with the active page's IsFullscreenVideo and ShowTilesOnly. The last
        /// two resolve against DataContext.
        /// </summary>
        private void BindIsTaskbarAutoHideProperty()
        {
            // Also set the IsTaskbarAutoHide
            var binding = new MultiBinding()
            {
                Converter = new MultiBooleanOrConverter(),
                Mode = BindingMode.OneWay
            };
            var taskbarOptions = Workspace.Options["Visuals"];
            if (taskbarOptions != null)
            {
                var autoHideOption = taskbarOptions.GetDependencyProperty("TaskbarAutoHide");
                if (autoHideOption != null)
                {
                    var autoHideBinding = new Binding()
                    {
                        Source = taskbarOptions,
                        Path = new PropertyPath(autoHideOption),
                        Mode = BindingMode.OneWay
                    };
                    binding.Bindings.Add(autoHideBinding);
                }
            }

            var isFullscreenVideoBinding = new Binding()
            {
                Path = new PropertyPath("ActivePage.IsFullscreenVideo"),
                Mode = BindingMode.OneWay
            };
            binding.Bindings.Add(isFullscreenVideoBinding);

            var showTilesOnlyBinding = new Binding()
            {
                Path = new PropertyPath("ActivePage.ShowTilesOnly"),
                Mode = BindingMode.OneWay
            };
            binding.Bindings.Add(showTilesOnlyBinding);

            SetBinding(IsTaskbarAutoHideProperty, binding);
        }

        /// <summary>
        /// One-way from the active page, and the change callback refreshes the layout.
        /// </summary>
        private void BindShowTilesOnly()
        {
            Binding binding = new Binding
            {
                Path = new PropertyPath("ActivePage.ShowTilesOnly")
            };

            binding.Mode = BindingMode.OneWay;
            SetBinding(ShowTilesOnlyProperty, binding);
        }

        /// <summary>
        /// Does nothing for null views or views whose parent is not a Panel. When
        /// SharedComponent.AllowFastLayoutSwitching is set, the removal is wrapped in
        /// TreeWalkHacking.Deactivate and Reactivate, with Reactivate in finally.
        /// </summary>
        private void DisconnectView(FrameworkElement view)
        {
            if (view == null)
            {
                return;
            }

            var oldParent = view.Parent as Panel;
            if (oldParent == null)
            {
                return;
            }

            if (SharedComponent.AllowFastLayoutSwitching)
            {
                try
                {
                    TreeWalkHacking.Deactivate();
                    oldParent.Children.Remove(view);
                }
                finally
                {
                    TreeWalkHacking.Reactivate();
                }
            }
            else
            {
                oldParent.Children.Remove(view);
            }
        }

        private void LoadOptions()
        {
            // Only the default window without an associated monitor restores saved geometry,
            // matching SaveOptions.
            if (!Monitor.IsDefault || AssociatedMonitor.HasValue)
            {
                return;
            }

            var options = Workspace.Options["Window"];
            if (options != null)
            {
                var width = (double)options["WindowWidth"];
                var height = (double)options["WindowHeight"];
                var left = (double)options["WindowLeft"];
                var top = (double)options["WindowTop"];
                // If the saved top-left, scaled to pixels, lies on no screen, the window is
                // centred in this monitor's working area. For example, a width of 1200 in a 1920
                // working area at ratio 1 gives left = 960 - 600 = 360.
                if (Screen.AllScreens.All(screen => !screen.Bounds.Contains(new System.Drawing.Point((int)(left * m_dpiRatioX), (int)(top * m_dpiRatioY)))))
                {
                    Rect bounds, workingArea;
                    GetScreenInfo(out bounds, out workingArea);
                    if (!workingArea.IsEmpty)
                    {
                        // Reposition the workspace window so it's totally visible on the default monitor.
                        left = (workingArea.Width / 2.0 - width / 2.0) * m_dpiRatioX;
                        top = (workingArea.Height / 2.0 - height / 2.0) * m_dpiRatioY;
                    }
                }
                m_windowLeft = left;
                m_windowTop = top;
                // Sizes passed on the command line win over saved sizes.
                m_windowHeight = m_wasHeightSet ? Height : height;
                m_windowWidth = m_wasWidthSet ? Width : width;
                WindowsAPI.SetWindowPos(m_hwnd, IntPtr.Zero, (int)(m_windowLeft * m_dpiRatioX), (int)(m_windowTop * m_dpiRatioY), (int)(m_windowWidth * m_dpiRatioX), (int)(m_windowHeight * m_dpiRatioY), (uint)SetWindowPosFlags.SWP_NOACTIVATE);

                // The saved multi-monitor flag and window state are applied only when no initial
                // size was given.
                if (!m_wasHeightSet && !m_wasWidthSet)
                {
                    Workspace.IsMultipleMonitor = (bool)options["IsMultipleMonitor"];
                    WindowState = (WindowState)options["WindowState"];
                }
            }
        }

        /// <summary>
        /// Window dragging is blocked while fullscreen or in fullscreen video.
        /// </summary>
        protected override void PerformDragMove()
        {
            if (CanMoveWindow())
            {
                base.PerformDragMove();
            }
        }

        /// <summary>
        /// Registers layout refreshes for taskbar dock and auto-hide changes. It is called from
        /// SubscribeWorkspace when the workspace is already initialized, and from
        /// OnWorkspaceInitialized.
        /// </summary>
        private void RegisterOptions()
        {
            var options = Workspace.Options["Visuals"];
            if (options != null)
            {
                options.RegisterPropertyChangedCallback("TaskbarDockPosition", OnPropertyTaskbarOptionsChanged);
                options.RegisterPropertyChangedCallback("TaskbarAutoHide", OnPropertyTaskbarOptionsChanged);
            }
        }

        /// <summary>
        /// Only the default, unassociated, non-fullscreen window is repositioned. A maximized
        /// window with a border is left as is. A window whose cached top-left is on no screen is
        /// centred on this monitor. Otherwise it returns to its cached rectangle in pixels.
        /// </summary>
        private void RestoreWindow()
        {
            if (!Monitor.IsDefault)
            {
                return;
            }
            else
            {
                if (AssociatedMonitor.HasValue)
                {
                    return;
                }

                if (IsFullscreen)
                {
                    return;
                }

                // Don't reposition a maximized window if we don't need to
                if (WindowState == WindowState.Maximized && WindowStyle != WindowStyle.None)
                {
                    return;
                }

                // Reposition the window if it is not on any screen (monitor has been removed while the minimized)
                Rect bounds, workingArea;
                GetScreenInfo(out bounds, out workingArea);
                if (!workingArea.IsEmpty)
                {
                    if (System.Windows.Forms.Screen.AllScreens.All(screen => !screen.Bounds.Contains(new System.Drawing.Point((int)(m_windowLeft * m_dpiRatioX), (int)(m_windowTop * m_dpiRatioY)))))
                    {
                        // Reposition the workspace window so it's totally visible on the default monitor (only for the first window).
                        Left = (workingArea.Width / 2.0 - Width / 2.0) * m_dpiRatioX;
                        Top = (workingArea.Height / 2.0 - Height / 2.0) * m_dpiRatioY;
                    }
                    else
                    {
                        WindowsAPI.SetWindowPos(m_hwnd, IntPtr.Zero, (int)(m_windowLeft * m_dpiRatioX), (int)(m_windowTop * m_dpiRatioY), (int)(m_windowWidth * m_dpiRatioX), (int)(m_windowHeight * m_dpiRatioY), (uint)SetWindowPosFlags.SWP_NOACTIVATE);
                    }
                }

                // Resizing is offered only in Normal, and any other state allows just minimizing.
                if (WindowState == WindowState.Normal)
                {
                    SetResizeMode(ResizeMode.CanResize);
                }
                else
                {
                    SetResizeMode(ResizeMode.CanMinimize);
                }
            }
        }

        /// <summary>
        /// Caches the normal state and geometry, which RestoreWindow, SaveOptions and
        /// ApplyWindowStyle use later.
        /// </summary>
        private void SaveSizeAndPosition()
        {
            // Do not save the values if the window is maximized
            if (Monitor != null
                    && Monitor.IsDefault
                    && WindowState == WindowState.Normal)
            {
                m_windowState = WindowState.Normal;
                m_windowWidth = Width;
                m_windowHeight = Height;
                m_windowLeft = Left;
                m_windowTop = Top;
            }
        }

        /// <summary>
        /// Saves the state to return to, then maximizes, and drops the border when glass is off.
        /// </summary>
        private void SetWindowToFullscreenVideo()
        {
            SetResizeMode(ResizeMode.CanMinimize);
            m_windowStateBeforeFullScreenVideo = WindowState;

            WindowState = WindowState.Maximized;

            if (!IsGlassEnabled)
            {
                WindowStyle = WindowStyle.None;
            }
        }

        /// <summary>
        /// If the workspace is already initialized, the taskbar option callbacks are registered at
        /// once. OnWorkspaceInitialized also registers them when it runs.
        /// </summary>
        private void SubscribeWorkspace()
        {
            if (Workspace != null)
            {
                Workspace.Initialized += OnWorkspaceInitialized;
                if (Workspace.IsInitialized)
                {
                    RegisterOptions();
                }
            }
        }

        /// <summary>
        /// Removes the Initialized handler. OnWorkspaceInitialized calls this itself, so it acts
        /// only once.
        /// </summary>
        private void UnsubscribeWorkspace()
        {
            if (Workspace != null)
            {
                Workspace.Initialized -= OnWorkspaceInitialized;
            }
        }

        #region IMonitorWindow
        /// <summary>
        /// The IMonitorWindow members map straight onto the matching Window members.
        /// </summary>
        bool IMonitorWindow.IsActive { get { return IsActive; } }

        Window IMonitorWindow.Owner
        {
            get { return Owner; }
            set { Owner = value; }
        }

        WindowState IMonitorWindow.WindowState { get { return WindowState; } }

        event EventHandler IMonitorWindow.Activated
        {
            add { Activated += value; }
            remove { Activated -= value; }
        }

        event EventHandler IMonitorWindow.Deactivated
        {
            add { Deactivated += value; }
            remove { Deactivated -= value; }
        }

        event System.ComponentModel.CancelEventHandler IMonitorWindow.Closing
        {
            add { Closing += value; }
            remove { Closing -= value; }
        }

        void IMonitorWindow.Close()
        {
            Close();
        }

        void IMonitorWindow.Show()
        {
            Show();
        }
        #endregion
    }
}
