// Stand-in for the platform's security helpers (the framework assembly is not here): compares two secure strings
// without keeping a managed copy of either.
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Lantedor.Platform.Security
{
    public static class SecureStringUtilities
    {
        /// <summary>
        /// Whether both hold the same characters; a null string equals only another null or an empty one.
        /// </summary>
        public static bool StringEquals(SecureString first, SecureString second)
        {
            int length = first?.Length ?? 0;
            if (length != (second?.Length ?? 0))
            {
                return false;
            }
            if (length == 0)
            {
                return true;
            }
            IntPtr firstPointer = IntPtr.Zero;
            IntPtr secondPointer = IntPtr.Zero;
            try
            {
                firstPointer = Marshal.SecureStringToGlobalAllocUnicode(first);
                secondPointer = Marshal.SecureStringToGlobalAllocUnicode(second);
                for (int offset = 0; offset < length * 2; offset += 2)
                {
                    if (Marshal.ReadInt16(firstPointer, offset) != Marshal.ReadInt16(secondPointer, offset))
                    {
                        return false;
                    }
                }
                return true;
            }
            finally
            {
                if (firstPointer != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(firstPointer);
                }
                if (secondPointer != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(secondPointer);
                }
            }
        }
    }
}
