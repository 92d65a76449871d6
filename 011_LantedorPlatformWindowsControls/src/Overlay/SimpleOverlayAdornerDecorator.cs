/*
 * Gives a host window a borderless, transparent overlay window that never takes activation and is
 * owned by the host, and keeps that overlay on the host's client area and just above it in z
 * order. Initialize creates the overlay window and records its handle in a set shared by all
 * instances. It then builds the SimpleOverlayAdornerLayer, hooks the window procedures of both
 * windows, follows the host's visibility and state, binds DataContext and FlowDirection, and
 * queues the first placement. Position, size and activation messages on the host all lead to
 * DeferRepositionOverlay. That method moves the host, the overlay and optionally other windows of
 * the same thread in one deferred batch, and raises m_isRepositioning so the host hook ignores the
 * messages this batch causes. Dispose removes the hooks and event subscriptions.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Drawing;
using Lantedor.Interop.PInvoke;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data.Diagnostics;

#endregion

namespace Lantedor.Platform.Windows.Controls.Overlay
{
    /// <summary>
    /// The decorated child is laid out as usual; the adorner layer is measured against the same
    /// constraint and arranged over the full decorator size.
    /// </summary>
    public class SimpleOverlayAdornerDecorator : Decorator, IDisposable
    {
        #region Fields
        /// <summary>
        /// These are standard Win32 indices and values for GetWindowLong/SetWindowLong,
        /// WM_ACTIVATE, WM_MOUSEACTIVATE, GetSystemMetrics and WINDOWPLACEMENT.showCmd.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int GWL_EXSTYLE = -20;
        private const int GWL_HWNDPARENT = -8;
        private const int WA_ACTIVE = 1;
        private const int MA_NOACTIVATE = 3;
        private const int SM_CXPADDEDBORDER = 92;
        private const uint SW_SHOWMAXIMIZED = 3;

        /// <summary>
        /// m_adornerLayer, m_window and m_parentWindow stay null until Initialize runs. m_window is
        /// the overlay created by CreateWindow.
        /// </summary>
        private SimpleOverlayAdornerLayer m_adornerLayer;
        private Window m_window;
        private Window m_parentWindow;

        private HwndSource m_hwndSource;
        private HwndSource m_hwndParentSource;
        /// <summary>
        /// This flag is true only while DeferRepositionOverlay runs; OnParentWndProc returns
        /// immediately while it is set, so the host's own deferred move does not start another
        /// reposition.
        /// </summary>
        private bool m_isRepositioning;
        /// <summary>
        /// Holds whether the host was iconic at its last WM_ACTIVATE. WM_MOVE uses it to take the
        /// position from the window rectangle instead of the message.
        /// </summary>
        private bool m_wasMinimized;

        /// <summary>
        /// Set between WM_ENTERSIZEMOVE and WM_EXITSIZEMOVE, that is, while the user drags or
        /// resizes the host.
        /// </summary>
        private bool m_isInsideMovingSizingLoop;
        private bool m_isInsideSizingLoop;

        /// <summary>
        /// This is true only for a decorator constructed while no overlay handle is registered.
        /// Only that instance walks and reorders other windows, and handles are added in
        /// Initialize, so two decorators constructed before either is initialized are both main.
        /// </summary>
        private readonly bool m_isMain;
        private bool m_isDisposed;

        /// <summary>
        /// The initializers are replaced in the static constructor by the screen DPI divided by 96.
        /// For example, 144 DPI gives 1.5.
        /// </summary>
        private static readonly double s_dpiRatioX = 1;
        private static readonly double s_dpiRatioY = 1;
        /// <summary>
        /// Handles of every overlay window created by any instance. The z-order walk skips them so
        /// overlays of different maps are never reordered against each other.
        /// </summary>
        private static readonly HashSet<IntPtr> s_overlaysHandles;
        #endregion

        #region Properties
        /// <summary>
        /// Get the Adorner, That will be in an AdornerLayer.
        /// </summary>
        public SimpleOverlayAdornerLayer AdornerLayer => m_adornerLayer;

        /// <summary>
        /// Called when the parent window enter a sizing loop.
        /// </summary>
        public bool IsInsideSizingLoop
        {
            get
            {
                return m_isInsideSizingLoop;
            }
            // The entry and exit callbacks run only on a real change, so setting the same value
            // twice does nothing.
            set
            {
                if (value != m_isInsideSizingLoop)
                {
                    m_isInsideSizingLoop = value;
                    if (m_isInsideSizingLoop)
                    {
                        OnEnteringSizingLoop();
                    }
                    else
                    {
                        OnExitingSizingLoop();
                    }
                }
            }
        }

        /// <summary>
        /// Graphics.FromHwnd(IntPtr.Zero) reads the screen device context, so the ratios reflect
        /// the display DPI at the time the type is first used.
        /// </summary>
        static SimpleOverlayAdornerDecorator()
        {
            s_overlaysHandles = new HashSet<IntPtr>();
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                s_dpiRatioX = graphics.DpiX / 96.0;
                s_dpiRatioY = graphics.DpiY / 96.0;
            }
        }
        #endregion

        /// <summary>
        /// Create a new SimpleOverlayAdornerDecorator. This class is going to be the parent of an AdornerLayer.
        /// 
        /// To dispaly it as an element of the application that are not part of the decorated content.
        /// It will build its own Window (with style borderless and transparent).
        /// The Window is an owner of the ParentWindow; it will wrap it.
        /// </summary>
        public SimpleOverlayAdornerDecorator()
        {
            m_isMain = s_overlaysHandles.Count == 0;
        }

        public void Initialize(Window parentWindow)
        {
            Initialize(parentWindow, null);
        }

        /// <summary>
        /// Call this once, after the host window has a handle. CreateWindow must run first because
        /// the layer constructor, ApplyBindings and the hooks all use m_window or its handle.
        /// </summary>
        public void Initialize(Window parentWindow, Size? minimumSize)
        {
            m_parentWindow = parentWindow;
            var hWnd = parentWindow.GetHandle();

            // Create the AdornerLayer
            var overlayHWnd = CreateWindow(hWnd);
            // register it to the list, this is use to find out if the PARENT window needs to display above or bellow in the z order
            s_overlaysHandles.Add(overlayHWnd);

            m_adornerLayer = new SimpleOverlayAdornerLayer(this, m_window, m_parentWindow, minimumSize);
            // FromHwnd returns null for a handle that has no HwndSource; in that case no hook is
            // installed and that window's messages go unobserved.
            m_hwndSource = HwndSource.FromHwnd(overlayHWnd);
            if (m_hwndSource != null)
            {
                m_hwndSource.AddHook(OnWndProc);
            }

            m_hwndParentSource = HwndSource.FromHwnd(hWnd);
            if (m_hwndParentSource != null)
            {
                m_hwndParentSource.AddHook(OnParentWndProc);
            }

            SubscribeParentWindow();

            ApplyBindings();

            // Do the first positining of the AdornerLayer
            Action reposition = DeferRepositionOverlay;
            // The first placement is queued on the dispatcher, so it runs after the current work
            // item, once the host has settled.
            Dispatcher.BeginInvoke(reposition);
        }

        /// <summary>
        /// Renders the overlay's root visual at 96 DPI and at the decorator's RenderSize, then
        /// scales it on each axis by the ratio between the rectangle from DrawUtil and the rendered
        /// size. For example, 800 × 600 rendered with an 400 × 300 result gives a scale of 0.5. The
        /// bitmap is frozen, so it can be shared across threads.
        /// </summary>
        public ImageSource GetScreenshot(Size desiredSize)
        {
            var renderSize = RenderSize;
            var r = new RenderTargetBitmap((int)renderSize.Width, (int)renderSize.Height, 96d, 96d, PixelFormats.Default);
            r.Render(m_hwndSource.RootVisual);

            // Replace with the desiredSize
            var currentSize = new Size(r.Width, r.Height);
            var src = DrawUtil.SizeRectWithConstantAspectRatio(currentSize, desiredSize);

            var transformedBitmap = new TransformedBitmap((BitmapSource)r, new ScaleTransform(src.Width / r.Width, src.Height / r.Height, 0, 0));
            transformedBitmap.Freeze();
            return transformedBitmap;
        }

        private void SubscribeParentWindow()
        {
            if (m_parentWindow != null)
            {
                m_parentWindow.IsVisibleChanged += OnParentWindowIsVisibleChanged;
                m_parentWindow.StateChanged += OnParentWindowStateChanged;
            }
        }

        private void UnsubscribeParentWindow()
        {
            if (m_parentWindow != null)
            {
                m_parentWindow.IsVisibleChanged -= OnParentWindowIsVisibleChanged;
                m_parentWindow.StateChanged -= OnParentWindowStateChanged;
            }
        }

        /// <summary>
        /// Apply binding on the owner overlay-window for DataContext and Flowdirection.
        /// The Adorner use to capture the previous parameters from its renderTransform, 
        /// but this is not precise enough. Now we get all the transformation directly from the AdornedElement: 
        /// AdornedElement to Overlay-Window visual transformation.
        /// </summary>
        private void ApplyBindings()
        {
            // Both bindings are OneWay from the host, so overlay content resolves the host's
            // DataContext and mirrors for right-to-left text, but nothing flows back.
            var dataContext = new Binding();
            dataContext.Source = m_parentWindow;
            dataContext.Path = new PropertyPath(DataContextProperty);
            dataContext.Mode = BindingMode.OneWay;
            m_window.SetBinding(DataContextProperty, dataContext);

            var flowDirection = new Binding();
            flowDirection.Source = m_parentWindow;
            flowDirection.Path = new PropertyPath(FlowDirectionProperty);
            flowDirection.Mode = BindingMode.OneWay;
            m_window.SetBinding(FlowDirectionProperty, flowDirection);
        }

        private void AsynSetActiveWindow(IntPtr hwnd)
        {
            Action focusSetter = () =>
            {
                WindowsAPI.SetForegroundWindow(hwnd);
            };
            Dispatcher.BeginInvoke(focusSetter);
        }

        /// <summary>
        /// EnsureHandle creates the handle before Show, so the extended style and owner are set
        /// before the window first appears.
        /// </summary>
        private IntPtr CreateWindow(IntPtr parentHwnd)
        {
            m_window = new Window();
            m_window.AllowsTransparency = true;
            m_window.Background = Brushes.Transparent;
            m_window.ShowInTaskbar = false;
            m_window.WindowStyle = WindowStyle.None;
            m_window.ShowActivated = false;

            var overlayHwnd = new WindowInteropHelper(m_window).EnsureHandle();

            var exStyle = (WindowExStyles)WindowsAPI.GetWindowLong(overlayHwnd, GWL_EXSTYLE);
            const int WS_EX_NOACTIVATE = 0x08000000;
            // WS_EX_NOACTIVATE keeps a click on the overlay from making it the active window.
            exStyle |= (WindowExStyles)WS_EX_NOACTIVATE;
            WindowsAPI.SetWindowLong(overlayHwnd, GWL_EXSTYLE, (int)exStyle);

            // The overlay window will be an Owner of the ParentWindow
            WindowsAPI.SetWindowLong(overlayHwnd, GWL_HWNDPARENT, parentHwnd.ToInt32());
            m_window.Show();

            return overlayHwnd;
        }

        /// <summary>
        /// Any exception from layout is traced and swallowed. If base.ArrangeOverride throws,
        /// Size.Empty is returned; if only the layer arrange throws, the base size is returned.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var size = Size.Empty;
            try
            {
                size = base.ArrangeOverride(finalSize);
                if (m_adornerLayer != null)
                {
                    // Use the Decorator size instead, this prevent issue when MapView is put in a Viewbox (scaling)
                    m_adornerLayer.Arrange(new Rect(finalSize));
                }
            }
            catch (Exception ex)
            {
                // Layout: Defer Partition crash from SimpleOverlayAdornerDecorator::ArrangeOverride()
                ApplicationDiagnostic.Trace($"Crash occured in {nameof(SimpleOverlayAdornerDecorator)}::ArrangeOverride()", ex);
            }
            return size;
        }

        /// <summary>
        /// The layer is measured only while it is visible, and the decorator's own size never
        /// depends on it.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(constraint);
            if (m_adornerLayer != null && m_adornerLayer.IsVisible)
            {
                m_adornerLayer.Measure(constraint);
            }
            else
            {
                return size;
            }
            return size;
        }

        /// <summary>
        /// Reads the host's current screen rectangle and does a full placement with z-order
        /// replacement. Height is passed before width to match the overload's (cy, cx) order.
        /// </summary>
        private void DeferRepositionOverlay()
        {
            if (m_hwndParentSource != null)
            {
                var parentHwnd = m_hwndParentSource.Handle;
                var rect = new RECT();
                if (WindowsAPI.GetWindowRect(parentHwnd, ref rect))
                {
                    var parentRect = rect.Rect;
                    DeferRepositionOverlay(parentHwnd, parentRect.X, parentRect.Y, parentRect.Height, parentRect.Width, 0, true);
                }
            }
        }

        /// <summary>
        /// The algorithm here is to use the 'z order' depth-chain, to keep the parentWindow under the overlayWindow.
        /// When 'other' window asks too HWND_TOP; We find out if the window is just under the parent window.
        /// </summary>
        private void DeferRepositionOverlay(IntPtr parentHwnd, int x, int y, int cy, int cx, SetWindowPosFlags flags, bool replaceZOrder)
        {
            try
            {
                m_isRepositioning = true;
                var hwnd = m_window.GetHandle();

                // Collect the following windows at the same depth with us (following = closer to the wanted HWND_TOP position)
                // - WS_VISIBLE
                // - NOT own by us
                // - !IsIconic
                // - With the same Process Id (GetWindowThreadProcessId), This is needed for not highpacting unrelated application.

                var windows = new List<IntPtr>();
                // Starts at the host and follows GW_HWNDPREV upward, collecting visible windows
                // above it. The walk stops at the top of the z order or at the first window whose
                // id from the out parameter differs from the host's.
                if (replaceZOrder && m_isMain)
                {
                    // only do this for the MAIN window

                    var prevWindow = parentHwnd;
                    WindowsAPI.GetWindowThreadProcessId(parentHwnd, out uint parentThreadId);
                    while (true)
                    {
                        var frontward = WindowsAPI.GetWindow(prevWindow, GetWindowCmd.GW_HWNDPREV);
                        if (frontward == IntPtr.Zero)
                        {
                            break;
                        }

                        if (frontward != hwnd)
                        {
                            // Check if the control is going to mess with another control (like an Infragistic ControlPopup)
                            WindowsAPI.GetWindowThreadProcessId(frontward, out uint threadId);
                            if (threadId != parentThreadId)
                            {
                                break;
                            }

                            // Ignore any other SimpleOverlayWindow, that could be created by a another MapView (to keep consistency between the maps over here)
                            if (!s_overlaysHandles.Contains(frontward))
                            {
                                var isVisible = WindowsAPI.IsWindowVisible(frontward);
                                if (isVisible)
                                {
                                    windows.Add(frontward);
                                }
                            }
                        }

                        prevWindow = frontward;
                    }
                }

                // BeginDeferWindowPos for memory and perf optimisation (wins)
                var count = 2 + windows.Count;
                var hdwp = WindowsAPI.BeginDeferWindowPos(count);

                // Setup the parent window AFTER (just under) the overlayWindow
                WindowsAPI.DeferWindowPos(hdwp, parentHwnd, IntPtr.Zero, x, y, cx, cy, flags | SetWindowPosFlags.SWP_FRAMECHANGED);

                var parentStyle = (WindowStyles)WindowsAPI.GetWindowLong(m_hwndParentSource.Handle, GWL_STYLE);
                // For a resizable host, the overlay is inset by the resize border plus the padded
                // border, scaled by the DPI ratio and less one pixel. For example, with a border
                // of 4, padding of 4 and a ratio of 1.5, the inset is 11, so x grows by 11 and cx
                // shrinks by 22.
                if (parentStyle.HasFlag(WindowStyles.WS_SIZEBOX))
                {
                    var m = WindowsAPI.GetSystemMetrics(SM_CXPADDEDBORDER);
                    var y1 = (SystemParameters.ResizeFrameHorizontalBorderHeight + m) * s_dpiRatioY - 1;
                    var x1 = (SystemParameters.ResizeFrameVerticalBorderWidth + m) * s_dpiRatioX - 1;

                    // Adjust the overlay windows for the resize-border
                    x += (int)x1;
                    y += (int)y1;
                    cx -= (int)(x1 * 2);
                    cy -= (int)(y1 * 2);
                }

                // With a zero or negative size, the caller's flags are passed through unchanged.
                if (cx <= 0 || cy <= 0)
                {
                    // Prevent IWindowsAPI.SetWindowPos -> 87 ERROR_INVALID_PARAMETER ("The parameter is incorrect.")
                    WindowsAPI.DeferWindowPos(hdwp, hwnd, IntPtr.Zero, x, y, cx, cy, flags);
                }
                else
                {
                    // SWP_NOMOVE and SWP_NOSIZE are cleared, so the overlay always takes the new
                    // geometry, even when the host change was only a z-order change.
                    WindowsAPI.DeferWindowPos(hdwp, hwnd, (IntPtr)0, x, y, cx, cy,
                        (flags & ~SetWindowPosFlags.SWP_NOMOVE) & ~SetWindowPosFlags.SWP_NOSIZE);
                }

                // The windows were collected nearest-first. After Reverse, the farthest one goes
                // to the top and each following one is placed just under the previous. For
                // example, a collected list A, B, C ends as C above B above A, so their relative
                // order is kept.
                if (replaceZOrder)
                {
                    // Take the list from the fartest to the closest, to respect the inversion for the windows collection.
                    // Use a reference point. The closer window up to now (bellow our parent)
                    var hwndInsertAfter = IntPtr.Zero;
                    windows.Reverse();
                    foreach (var window in windows)
                    {
                        WindowsAPI.DeferWindowPos(hdwp, window, hwndInsertAfter, 0, 0, 0, 0,
                            SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOACTIVATE);

                        // re-make the window after for the next window
                        hwndInsertAfter = window;
                    }
                }

                // All deferred moves are applied together when the batch ends; the result is not
                // checked.
                var result = WindowsAPI.EndDeferWindowPos(hdwp);
            }
            finally
            {
                // The flag is cleared in finally, so an exception during placement cannot leave
                // the host hook muted.
                m_isRepositioning = false;
            }
        }

        /// <summary>
        /// Reports a resize when the requested size differs from the current window rectangle, and
        /// also when the rectangle cannot be read. For example, a current 800 × 600 with a request
        /// of 800 × 601 counts as resized.
        /// </summary>
        private bool WasResized(IntPtr hwnd, int height, int width)
        {
            bool resized = true;
            var rc = new RECT();
            if (WindowsAPI.GetWindowRect(hwnd, ref rc))
            {
                var rect = rc.Rect;
                resized = ((rect.Width != width) || (rect.Height != height));
            }

            return resized;
        }

        private void OnEnteringSizingLoop()
        {
        }

        private void OnExitingSizingLoop()
        {
        }

        /// <summary>
        /// The overlay is shown only while the host is visible and not minimized; Collapsed hides
        /// the whole overlay window.
        /// </summary>
        private void UpdateOverlayWindowVisibility()
        {
            Visibility visibility = Visibility.Collapsed;
            if (m_parentWindow.IsVisible && m_parentWindow.WindowState != WindowState.Minimized)
            {
                visibility = Visibility.Visible;
            }

            m_window.Visibility = visibility;
        }

        private IntPtr OnWndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch ((Msg)msg)
            {
                case Msg.WM_ACTIVATE:
                    // Activating the overlay, for instance by a click, re-runs the full placement
                    // so the host and overlay stay adjacent.
                    if (wParam == new IntPtr(WA_ACTIVE))
                    {
                        // when the OverlayWindow is selected (by click) it re-select the Layout
                        DeferRepositionOverlay();
                        handled = true;
                    }
                    break;

                // Foreground goes back to the host. MA_NOACTIVATE keeps the overlay from
                // activating while the mouse message is still delivered to it.
                case Msg.WM_MOUSEACTIVATE:
                    // if the OverlayWindow is selected (by click), it forces foreground of the parent Window. This prevents From a mess between Infragistic.Win.UltraWinDock/GOM9.
                    WindowsAPI.SetForegroundWindow(m_hwndParentSource.Handle);
                    handled = true;
                    return new IntPtr(MA_NOACTIVATE);
            }
            return IntPtr.Zero;
        }

        private IntPtr OnParentWndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            Msg message = (Msg)msg;

            // Messages caused by this class's own deferred batch get default handling only.
            if (m_isRepositioning)
            {
                handled = false;
                return IntPtr.Zero;
            }

            switch (message)
            {
                case Msg.WM_ACTIVATE:
                    // The iconic state is read before the flag is updated, so a restore from
                    // minimized is remembered for the next WM_MOVE. Every WM_ACTIVATE is marked
                    // handled, whatever its state.
                    var wasMinimized = WindowsAPI.IsIconic(hwnd);
                    if (wParam == new IntPtr(WA_ACTIVE))
                    {
                        DeferRepositionOverlay();
                    }

                    m_wasMinimized = wasMinimized;
                    handled = true;
                    break;

                // WM_WINDOWPOSCHANGING
                case Msg.WM_WINDOWPOSCHANGING:
                    // The WINDOWPOS is copied, changed and written back below, so flag changes
                    // take effect on the pending host move.
                    WINDOWPOS wp1 = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    // Only the low 16 bits are kept before the value is read as SetWindowPosFlags.
                    uint changingFlags = wp1.flags & 0xFFFFu;
                    SetWindowPosFlags objWindowPosFlags = (SetWindowPosFlags)changingFlags;
                    var isResized = WasResized(hwnd, wp1.cy, wp1.cx);

                    if (m_isInsideMovingSizingLoop & isResized)
                    {
                        // ResizeMove pending will effect repositionnement and reorder do on WM_SIZING
                        IsInsideSizingLoop = true;
                    }

                    // https://msdn.microsoft.com/en-us/library/windows/desktop/ms632612(v=vs.85).aspx
                    // HWND_BOTTOM = 0x01
                    // NOTE: HWND_TOP = 0x00 - No replace. It sometime executing before our MapView’s window internal repositioning (due to their local aspect settings). 

                    bool isReplacingBottom = !objWindowPosFlags.HasFlag(SetWindowPosFlags.SWP_NOSIZE);
                    bool isMoving = !objWindowPosFlags.HasFlag(SetWindowPosFlags.SWP_NOMOVE);
                    // A resize moves the overlay to the new geometry without reordering and leaves
                    // the message to default handling. A pure move also adds SWP_NOSIZE and marks
                    // the message handled. Any other change is left alone.
                    if (isResized && isReplacingBottom)
                    {
                        wp1.flags |= 0x0400;
                        DeferRepositionOverlay(hwnd, wp1.x, wp1.y, wp1.cy, wp1.cx, objWindowPosFlags, false);
                        handled = false;
                    }
                    else if (isMoving)
                    {
                        wp1.flags |= 0x0001; // SWP_NOSIZE
                        wp1.flags |= 0x0400; // SWP_NOREDRAW
                        DeferRepositionOverlay(hwnd, wp1.x, wp1.y, wp1.cy, wp1.cx, objWindowPosFlags, false);
                        handled = true;
                    }
                    else
                    {
                        handled = false;
                    }

                    Marshal.StructureToPtr(wp1, lParam, true);
                    break;

                // WM_WINDOWPOSCHANGED
                case Msg.WM_WINDOWPOSCHANGED:
                    WINDOWPOS wp2 = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    uint changedFlags = wp2.flags & 0xFFFFu;
                    SetWindowPosFlags windowPosFlags2 = (SetWindowPosFlags)changedFlags;

                    // The reposition runs unless the change both moved and resized the host, and
                    // it is the only host-message path that also replaces the z order.
                    bool isReplacingBottom2 = !windowPosFlags2.HasFlag(SetWindowPosFlags.SWP_NOSIZE);
                    bool isMoving2 = !windowPosFlags2.HasFlag(SetWindowPosFlags.SWP_NOMOVE);
                    if (!isMoving2 | !isReplacingBottom2)
                    {
                        wp2.flags |= 0x0400;
                        Marshal.StructureToPtr(wp2, lParam, true);
                        DeferRepositionOverlay(hwnd, wp2.x, wp2.y, wp2.cy, wp2.cx, windowPosFlags2, true);
                        handled = false;
                    }

                    break;

                // WM_ENTERSIZEMOVE 
                case Msg.WM_ENTERSIZEMOVE:
                    m_isInsideMovingSizingLoop = true;
                    break;

                // WM_EXITSIZEMOVE  -- Exiting the modal Resize or move loop
                case Msg.WM_EXITSIZEMOVE:
                    m_isInsideMovingSizingLoop = false;
                    IsInsideSizingLoop = false;
                    DeferRepositionOverlay();
                    break;

                case Msg.WM_MOVING:
                    break;

                // Size always comes from the window rectangle. When the host is maximized or was
                // last seen minimized, the top-left also comes from that rectangle instead of
                // lParam. The message counts as handled only if the rectangle could be read.
                case Msg.WM_MOVE:
                    WINDOWPLACEMENT wndpl = new WINDOWPLACEMENT();
                    WindowsAPI.GetWindowPlacement(hwnd, ref wndpl);
                    bool isParentMaximized = wndpl.showCmd == SW_SHOWMAXIMIZED;

                    var isLocationAlreadyUpdated = false;
                    var rect = new RECT();
                    if (WindowsAPI.GetWindowRect(hwnd, ref rect))
                    {
                        isLocationAlreadyUpdated = true;
                        var inflatePointFromLParam = WindowsAPI.GetPointFromLParam(lParam, hwnd, true);
                        var size = rect.Rect;

                        if (isParentMaximized || m_wasMinimized)
                        {
                            inflatePointFromLParam = new Point(rect.left, rect.top);
                        }
                        DeferRepositionOverlay(hwnd, (int)inflatePointFromLParam.X, (int)inflatePointFromLParam.Y, size.Height, size.Width, 0, true);
                    }
                    handled = isLocationAlreadyUpdated;
                    break;
            }
            return IntPtr.Zero;
        }

        private void OnParentWindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateOverlayWindowVisibility();
        }

        private void OnParentWindowStateChanged(object sender, EventArgs e)
        {
            UpdateOverlayWindowVisibility();
        }

        /// <summary>
        /// Managed cleanup runs only from Dispose(). The host HwndSource is only unhooked, not
        /// disposed, because it belongs to the host window. The finalizer path just marks the
        /// object disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_parentWindow != null)
                    {
                        UnsubscribeParentWindow();
                        m_parentWindow = null;
                    }

                    if (m_window != null)
                    {
                        s_overlaysHandles.Remove(m_window.GetHandle());
                    }

                    if (m_hwndSource != null)
                    {
                        m_hwndSource.RemoveHook(OnWndProc);
                        m_hwndSource.Dispose();
                        m_hwndSource = null;
                    }

                    if (m_hwndParentSource != null)
                    {
                        m_hwndParentSource.RemoveHook(OnParentWndProc);
                        m_hwndParentSource = null;
                    }
                }

                m_isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        ~SimpleOverlayAdornerDecorator()
        {
            Dispose(disposing: false);
        }
    }
}
