using System;
using System.Runtime.InteropServices;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    /// <summary>
    /// The shell's description of a file, filled by <see cref="Win32.SHGetFileInfo"/>.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }
}
