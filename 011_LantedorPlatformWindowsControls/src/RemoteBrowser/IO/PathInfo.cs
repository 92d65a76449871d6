using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser.IO
{
    /// <summary>
    /// A path of a server, with the account that reaches it when it is a network share, as a <see cref="PathInfoBox"/> validated it.
    /// </summary>
    public class PathInfo : IEquatable<PathInfo>
    {
        public PathInfo(string path, string username, SecureString password, bool isValid)
        {
            Path = path ?? string.Empty;
            Username = username ?? string.Empty;
            Password = password ?? new SecureString();
            IsValid = isValid;
        }

        public string Path { get; }

        public string Username { get; }

        public SecureString Password { get; }

        public bool IsValid { get; }

        public bool Equals(PathInfo other)
        {
            if (other == null)
            {
                return false;
            }
            return string.Equals(Path, other.Path, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Username, other.Username, StringComparison.OrdinalIgnoreCase)
                && IsValid == other.IsValid
                && PasswordEquals(Password, other.Password);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PathInfo);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Path) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(Username);
        }

        internal static bool PasswordEquals(SecureString first, SecureString second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }
            if (first == null || second == null || first.Length != second.Length)
            {
                return false;
            }
            IntPtr firstPointer = Marshal.SecureStringToBSTR(first);
            IntPtr secondPointer = Marshal.SecureStringToBSTR(second);
            try
            {
                for (int i = 0; i < first.Length; i++)
                {
                    if (Marshal.ReadInt16(firstPointer, i * 2) != Marshal.ReadInt16(secondPointer, i * 2))
                    {
                        return false;
                    }
                }
                return true;
            }
            finally
            {
                Marshal.ZeroFreeBSTR(firstPointer);
                Marshal.ZeroFreeBSTR(secondPointer);
            }
        }
    }
}
