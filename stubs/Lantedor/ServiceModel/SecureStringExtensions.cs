// Stand-in for the framework's password transport (the framework assembly is not here): turns a SecureString into
// the encrypted form a server call takes, without a managed copy of the clear text.
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

namespace Lantedor.ServiceModel
{
    public static class SecureStringExtensions
    {
        public static EncryptedPassword ConvertToEncryptedPassword(this SecureString password)
        {
            byte[] clear = new byte[(password?.Length ?? 0) * 2];
            if (clear.Length > 0)
            {
                IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(password);
                try
                {
                    Marshal.Copy(pointer, clear, 0, clear.Length);
                }
                finally
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(pointer);
                }
            }
            try
            {
                return new EncryptedPassword(ProtectedData.Protect(clear, null, DataProtectionScope.CurrentUser));
            }
            finally
            {
                Array.Clear(clear, 0, clear.Length);
            }
        }
    }
}
