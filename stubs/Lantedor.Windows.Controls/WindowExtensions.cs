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
    }
}
