// Stand-in for the licence library (not available here; its keys are the maker's): the validation key (challenge)
// that ties a licence to this machine. The key sent to the maker names the machine; a key cannot be opened here
// without the maker's key, so every key is refused.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Lantedor.Sentinel.Common.License
{
    public static class TChallengeMgr
    {
        /// <summary>
        /// The id of this machine: a hash of its name and of the system's folder.
        /// </summary>
        public static string GetSID()
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.SystemDirectory));
                return BitConverter.ToString(hash, 0, 16).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// A new validation key for this machine, to send to the maker with a licence request.
        /// </summary>
        public static string GetEncryptedChallenge()
        {
            string challenge = GetSID() + "|" + DateTime.UtcNow.ToString("o");
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(challenge));
        }

        /// <summary>
        /// Opens a validation key; without the maker's key none can be opened, so it always fails.
        /// </summary>
        public static TChallengeInfo GetDecryptedChallenge(string encryptedChallenge)
        {
            throw new CryptographicException("The validation key cannot be verified: the licence library is not available.");
        }
    }
}
