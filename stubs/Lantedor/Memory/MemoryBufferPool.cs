// Stand-in for the framework's buffer pool (the framework assembly is not here): lends byte arrays of at least the
// asked size and keeps the returned ones for the next requests.
using System.Collections.Generic;

namespace Lantedor.Memory
{
    public class MemoryBufferPool
    {
        private readonly Dictionary<int, Stack<byte[]>> m_free = new Dictionary<int, Stack<byte[]>>();

        public MemoryBuffer GetBuffer(int size, string owner)
        {
            lock (m_free)
            {
                Stack<byte[]> free;
                if (m_free.TryGetValue(size, out free) && free.Count > 0)
                {
                    return new MemoryBuffer(this, free.Pop(), owner);
                }
            }
            return new MemoryBuffer(this, new byte[size], owner);
        }

        internal void Return(byte[] data)
        {
            lock (m_free)
            {
                Stack<byte[]> free;
                if (!m_free.TryGetValue(data.Length, out free))
                {
                    free = new Stack<byte[]>();
                    m_free.Add(data.Length, free);
                }
                free.Push(data);
            }
        }
    }
}
