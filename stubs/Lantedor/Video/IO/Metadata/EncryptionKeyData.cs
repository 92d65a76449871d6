// Stand-in for the media library (not available here): one encryption key of a frame, for one certificate:
// the certificate's id (16 bytes) then the encrypted key.
using System;
using System.Linq;

namespace Lantedor.Video.IO.Metadata
{
    public sealed class EncryptionKeyData
    {
        public EncryptionKeyData(Guid certificateId, byte[] encryptedKey)
        {
            CertificateId = certificateId;
            EncryptedKey = encryptedKey ?? new byte[0];
        }

        public Guid CertificateId { get; }

        public byte[] EncryptedKey { get; }

        /// <summary>
        /// Reads the bytes written by Serialize; throws ArgumentException when they are too short.
        /// </summary>
        public static EncryptionKeyData Read(byte[] data)
        {
            if (data == null || data.Length < 16)
            {
                throw new ArgumentException("Encryption key data needs at least 16 bytes.", nameof(data));
            }
            return new EncryptionKeyData(new Guid(data.Take(16).ToArray()), data.Skip(16).ToArray());
        }

        public byte[] Serialize()
        {
            return CertificateId.ToByteArray().Concat(EncryptedKey).ToArray();
        }
    }
}
