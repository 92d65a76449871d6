// Stand-in for the framework's password transport (the framework assembly is not here): a password encrypted for
// the current user of this machine (DPAPI), as it is sent to a server.
using System.Security.Cryptography;

namespace Lantedor.ServiceModel
{
    public sealed class EncryptedPassword
    {
        public EncryptedPassword(byte[] rawPassword)
        {
            RawPassword = rawPassword;
        }

        /// <summary>
        /// The encrypted bytes.
        /// </summary>
        public byte[] RawPassword { get; }

        /// <summary>
        /// The password in clear, for the receiving side.
        /// </summary>
        public string Decrypt()
        {
            byte[] clear = ProtectedData.Unprotect(RawPassword, null, DataProtectionScope.CurrentUser);
            return System.Text.Encoding.Unicode.GetString(clear);
        }
    }
}
