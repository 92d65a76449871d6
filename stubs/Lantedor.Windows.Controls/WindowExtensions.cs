// Stand-in for the WPF toolkit (not available here): helpers on windows.
using System;
using System.Windows;
using System.Windows.Interop;

namespace Lantedor.Windows.Controls
{
    public static class WindowExtensions
    {
        /// <summary>
        /// The window's Win32 handle, created if the window has none yet.
        /// </summary>
        public static IntPtr GetHandle(this Window window)
        {
            return new WindowInteropHelper(window).EnsureHandle();
        }

        /// <summary>
        /// Centers the window on its owner (on the primary screen's work area without owner), as the toolkit's
        /// CustomWindow does for its own windows.
        /// </summary>
        public static void CenterInOwnerScreen(this Window window)
        {
            Rect area = window.Owner == null
                ? SystemParameters.WorkArea
                : new Rect(window.Owner.Left, window.Owner.Top, window.Owner.ActualWidth, window.Owner.ActualHeight);
            window.Left = area.Left + (area.Width - window.Width) / 2;
            window.Top = area.Top + (area.Height - window.Height) / 2;
        }
    }
}
