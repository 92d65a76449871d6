/*
 * Computes monitor geometry from the WinForms Screen list. The bounds methods take the union of
 * every screen's Bounds and express rectangles relative to the union's top-left corner, so
 * coordinates stay non-negative even when a screen lies left of or above the primary.
 * GetScreenOffset combines the union size with one screen's relative rectangle to give the gap on
 * each side, and the left and right helpers choose a screen by its Left edge before calling it. A
 * 1-based screen number maps to a Screen, and a taskbar rectangle is derived from the gap between
 * bounds and working area.
 */
using Lantedor.Collections.Generic;
using Lantedor.Interop.PInvoke;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Lantedor.Platform.Windows.Controls
{
    public static class DesktopHelper
    {
        /// <summary>
        /// Absolute desktop bounds (computed in dip) without taking into account the screen origin position on the desktop
        /// </summary>
        public static System.Windows.Rect GetAbsoluteDesktopBounds()
        {
            var bottomMaxBouds = Screen.PrimaryScreen.Bounds;
            double left = bottomMaxBouds.X;
            double top = bottomMaxBouds.Y;
            double right = bottomMaxBouds.Right;
            double bottom = bottomMaxBouds.Bottom;

            foreach (var screen in Screen.AllScreens)
            {
                bottomMaxBouds = screen.Bounds;
                left = Math.Min(left, bottomMaxBouds.Left);
                top = Math.Min(top, bottomMaxBouds.Top);
                right = Math.Max(right, bottomMaxBouds.Right);
                bottom = Math.Max(bottom, bottomMaxBouds.Bottom);
            }

            // The union is measured and then moved to the origin, so only its size carries
            // information. For a 1920x1080 primary at 0,0 and a 1280x1024 screen at -1280,0, the
            // union runs from -1280,0 to 1920,1080 and the result is 0,0,3200,1080.
            var rc = new System.Windows.Rect(left, top, right - left, bottom - top);
            var relativeRect = new System.Windows.Rect(0, 0, rc.Width, rc.Height);
            return relativeRect;
        }

        public static System.Windows.Rect GetAbsoluteBounds(Screen screen)
        {
            var hmon = new IntPtr(screen.GetHashCode());
            var physicalScreenBounds    = new System.Windows.Rect();
            var physicalScreenWorkingArea = new System.Windows.Rect();

            var monitorInfoEx = new MONITORINFO();
            // If GetMonitorInfo returns false, both rectangles stay at 0,0,0,0. With the union
            // starting at -1280,0, the result is then 1280,0,0,0.
            if (WindowsAPI.GetMonitorInfo(hmon, monitorInfoEx))
            {
                var rcScreen = monitorInfoEx.rcMonitor.Rect;
                physicalScreenBounds = new System.Windows.Rect(rcScreen.X, rcScreen.Y, rcScreen.Width, rcScreen.Height);

                var rcScreenWA = monitorInfoEx.rcWork.Rect;
                physicalScreenWorkingArea = new System.Windows.Rect(rcScreenWA.X, rcScreenWA.Y, rcScreenWA.Width, rcScreenWA.Height);

            }

            var left = physicalScreenBounds.X;
            var top = physicalScreenBounds.Y;
            var right = physicalScreenBounds.Right;
            var bottom = physicalScreenBounds.Bottom;

            foreach (var s in Screen.AllScreens)
            {
                var rc = s.Bounds;
                left = Math.Min(left, rc.Left);
                top = Math.Min(top, rc.Top);
                right = Math.Max(right, rc.Right);
                bottom = Math.Max(bottom, rc.Bottom);
            }

            // Shifts the monitor rectangle so the union's top-left becomes 0,0, keeping its size.
            // With the union starting at -1280,0, the primary at 0,0 maps to 1280,0 and the left
            // screen maps to 0,0.
            var rcRelativeScreenWA = new System.Windows.Rect(physicalScreenBounds.X - left,
                                                             physicalScreenBounds.Y - top,
                                                             physicalScreenBounds.Width,
                                                             physicalScreenBounds.Height);


            return rcRelativeScreenWA;
        }

        public static System.Windows.Point GetPrimaryScreenOffset()
        {
            var primaryScreenBound = Screen.PrimaryScreen.Bounds;
            double left = primaryScreenBound.X;
            double top = primaryScreenBound.Y;

            foreach (var screen in Screen.AllScreens)
            {
                primaryScreenBound = screen.Bounds;
                left = Math.Min(left, primaryScreenBound.Left);
                top = Math.Min(top, primaryScreenBound.Top);

            }
            // Math.Abs turns the union's top-left into a positive shift. With a screen at -1280,0
            // this yields 1280,0.
            return new System.Windows.Point(Math.Abs(left), Math.Abs(top));
        }
        /// <summary>
        /// Gets the offset of a screen in the concept of having all the screens as displacement from primary.
        /// </summary>
        /// <param name="screen"></param>
        public static System.Windows.Thickness GetScreenOffset(Screen screen)
        {
            System.Windows.Rect desktipBounds = GetAbsoluteDesktopBounds();
            System.Windows.Rect screenBounds = GetAbsoluteBounds(screen);
            // Left and top are the screen's distances from the union's left and top edges. Right
            // and bottom are the distances from the screen's far edges to the union's far edges.
            // In the 3200x1080 union above, the screen at relative 0,0,1280,1024 gets 0,0,1920,56.
            var thickness = new System.Windows.Thickness(screenBounds.Left,
                                                          screenBounds.Top,
                                                          Math.Abs(screenBounds.Right - desktipBounds.Width),
                                                          Math.Abs(screenBounds.Bottom - desktipBounds.Height));

            return thickness;
        }
        /// <summary>
        /// Gets the offset of the screen at the left in the concept of having all the screens as displacement from primary.
        /// </summary>
        public static System.Windows.Thickness GetLeftScreenOffset()
        {
            return GetScreenOffset(GetLeftScreen());

        }
        /// <summary>
        /// Gets the offset of the screen at the right in the concept of having all the screens as displacement from primary.
        /// </summary>
        public static System.Windows.Thickness GetRightScreenOffset()
        {
            return GetScreenOffset(GetRightScreen());
        }

        public static Screen GetLeftScreen()
        {
            return Screen.AllScreens.MinBy(s => s.Bounds.Left);
        }

        public static Screen GetRightScreen()
        {
            // Chooses by the largest Left edge, not the largest Right edge. A wide screen that
            // starts further left never wins over one that starts further right.
            return Screen.AllScreens.MaxBy(s => s.Bounds.Left);
        }

        public static Screen GetScreenFromId(Int32 id)
        {
            Screen[] screens = Screen.AllScreens;
            // Ids are 1-based, so id 2 returns AllScreens[1]. Zero, a negative id, or an id above
            // the screen count falls back to the primary screen.
            if (id > 0 && id <= screens.Length)
            {
                return screens[id - 1];
            }
            else
            {
                return Screen.PrimaryScreen;
            }
        }

        public static System.Drawing.Rectangle GetTaskbarBounds(System.Windows.Forms.Screen screen)
        {
            System.Drawing.Rectangle screenBounds = screen.Bounds;
            System.Drawing.Rectangle screenWorkingArea = screen.WorkingArea;

            // Edges are checked in the order left, top, right, bottom. The first edge where the
            // working area differs decides the result, so only one reserved strip is reported even
            // if several sides differ.
            if (screenBounds.Left != screenWorkingArea.Left)
            {
                return new System.Drawing.Rectangle(screenBounds.Left, screenBounds.Top, screenBounds.Width - screenWorkingArea.Width, screenBounds.Height);
            }
            else if (screenBounds.Top != screenWorkingArea.Top)
            {
                return new System.Drawing.Rectangle(screenBounds.Left, screenBounds.Top, screenBounds.Width, screenBounds.Height - screenWorkingArea.Height);
            }
            else if (screenBounds.Right != screenWorkingArea.Right)
            {
                // A right-side strip starts where the working area ends. Bounds of 0,0,1920,1080
                // with a working width of 1860 give 1860,0,60,1080.
                return new System.Drawing.Rectangle(screenBounds.Left + screenWorkingArea.Width, screenBounds.Top, screenBounds.Width - screenWorkingArea.Width, screenBounds.Height);
            }
            else if (screenBounds.Bottom != screenWorkingArea.Bottom)
            {
                return new System.Drawing.Rectangle(screenBounds.Left, screenBounds.Top + screenWorkingArea.Height, screenBounds.Width, screenBounds.Height - screenWorkingArea.Height);
            }
            // Returned when the working area and the bounds share all four edges.
            return System.Drawing.Rectangle.Empty;
        }
    }
}
