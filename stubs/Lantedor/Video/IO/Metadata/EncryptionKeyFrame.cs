// Stand-in for the media library (not available here): the encryption keys that start at one frame.
using System;
using System.Collections.Generic;

namespace Lantedor.Video.IO.Metadata
{
    public sealed class EncryptionKeyFrame
    {
        private readonly List<EncryptionKeyData> m_keys = new List<EncryptionKeyData>();

        public DateTime Timestamp { get; set; }

        public IEnumerable<EncryptionKeyData> EncryptionKeys => m_keys;

        public void AddKey(EncryptionKeyData key)
        {
            m_keys.Add(key);
        }
    }
}
