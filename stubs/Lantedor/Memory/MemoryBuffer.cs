// Stand-in for the framework's pooled memory (the framework assembly is not here): a byte array lent by a
// MemoryBufferPool, given back by Release.
using System;

namespace Lantedor.Memory
{
    public sealed class MemoryBuffer
    {
        private readonly MemoryBufferPool m_pool;
        private byte[] m_data;

        internal MemoryBuffer(MemoryBufferPool pool, byte[] data, string owner)
        {
            m_pool = pool;
            m_data = data;
            Owner = owner;
        }

        public byte[] Data => m_data ?? throw new ObjectDisposedException(nameof(MemoryBuffer));

        public string Owner { get; }

        public void Release()
        {
            byte[] data = m_data;
            m_data = null;
            if (data != null)
            {
                m_pool.Return(data);
            }
        }
    }
}
