using System.Threading;

namespace Lantedor.StreamManagement
{
    public partial class InterProcessIntAllocator
    {
        /// <summary>
        /// How many times a pull tries to move the shared counter before it gives up.
        /// </summary>
        private const int MaximumPullAttempts = 1000;

        /// <summary>
        /// Moves the counter shared by every process that maps the same name to the next value of
        /// the range (back to the minimum after the maximum) and returns that value. Another process
        /// may move the counter at the same time: the pull then spins and tries again.
        /// </summary>
        private unsafe ushort InternalPull(SpinWait spinWait, int attempt)
        {
            int* counter = (int*)m_mapPtr;
            int current = Volatile.Read(ref *counter);
            int next = current + 1;
            if (next < m_minPort || next > m_maxPort)
            {
                next = m_minPort;
            }

            if (Interlocked.CompareExchange(ref *counter, next, current) == current)
            {
                return (ushort)next;
            }

            if (attempt >= MaximumPullAttempts)
            {
                throw new System.InvalidOperationException($"{m_mapName}: the shared counter kept changing; no value pulled.");
            }

            spinWait.SpinOnce();
            return InternalPull(spinWait, attempt + 1);
        }
    }
}
