using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.StreamManagement.Common
{
    /// <summary>
    /// This method implements a simple fixed size Queue
    /// </summary>
    /// <typeparam name="T">The type to contain in the queue</typeparam>
    internal sealed class ThreadSafeSizeLimitedQueue<T> : IEnumerable<T>, IDisposable
    {
        private readonly Queue<T> m_internalqueue;
        private readonly object m_internalQueueLock;
        private readonly int m_sizeLimit;
        private bool m_isDiposed;

        /// <summary>
        /// Gets the count of items in the queue
        /// </summary>  
        public int Count
        {
            get
            {
                lock (m_internalQueueLock)
                {
                    return m_internalqueue.Count;
                }
            }
        }

        /// <summary>
        /// Constructs a Fixed size Queue of the specified length
        /// </summary>
        /// <param name="sizeLimit">The max elements in the queue</param>
        public ThreadSafeSizeLimitedQueue(int sizeLimit)
        {
            if (sizeLimit < 1)
                throw new ArgumentOutOfRangeException("sizeLimit", "the size limit should be greater than 0");

            m_sizeLimit = sizeLimit;
            m_internalqueue = new Queue<T>(m_sizeLimit);
            m_internalQueueLock = new object();
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            lock (m_internalQueueLock)
            {
                m_internalqueue.Clear();
                m_isDiposed = true;
            }
        }

        /// <summary>
        /// Clears the queue
        /// </summary>
        public void Clear()
        {
            lock (m_internalQueueLock)
            {
                if (m_isDiposed) return;

                m_internalqueue.Clear();
            }
        }

        /// <summary>
        /// Enqueues an item. The queue will dequeued first item if its capacity is exceeded.
        /// </summary>
        /// <param name="item">The item to be enqueued</param>
        public void Enqueue(T item)
        {
            lock (m_internalQueueLock)
            {
                if (m_isDiposed) return;

                if (m_internalqueue.Count == m_sizeLimit)
                    lock (m_internalQueueLock)
                        m_internalqueue.Dequeue();

                m_internalqueue.Enqueue(item);
            }
        }

        /// <summary>
        /// Allows user to enumerate the queue. Note that during
        /// the enumeration the queue will be locked.
        /// </summary>
        /// <returns>An enumeration of items</returns>
        public IEnumerator<T> GetEnumerator()
        {
            lock (m_internalQueueLock)
            {
                if (m_isDiposed)
                    yield break;

                m_internalqueue.ToList();
                foreach (var item in m_internalqueue)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// This method is the non-generic implementation of the
        /// GetEnumerator method.
        /// </summary>
        /// <returns>An enumeration of items</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
