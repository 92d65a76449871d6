/*
 * Declares the shell32 and shlwapi functions used for looking up file icons and testing for UNC
 * paths. It also defines the SHGetFileInfo flag bits, which are combined with OR into uFlags.
 */
namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    using Lantedor.Platform.Windows.Controls;
    using System;
    using System.Runtime.InteropServices;

    internal class Win32
    {
        public const uint SHGFI_ICON = 0x100;
        public const uint SHGFI_LARGEICON = 0;
        public const uint SHGFI_SMALLICON = 1;
        /// <summary>
        /// When this bit is set, SHGetFileInfo relies on the given attributes and the name's
        /// extension, so the path does not have to exist.
        /// </summary>
        public const uint USEFILEATTRIBUTES = 0x10;

        /// <summary>
        /// No CharSet is given, so pszPath is marshalled as an ANSI string.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PathIsUNC(string pszPath);
    }
}
