/*
 * Holds items in three first-in-first-out queues keyed by QueuePriorities and hands them out
 * Expedite first, then Standard, then Low. The total is kept in a separate counter. Every member
 * locks the same static object, and a static field in a generic class is one per closed type, so a
 * single lock covers all instances with the same T.
 */
using System.Collections.Generic;

namespace Lantedor.Platform.Maps.Tiles
{
    /// <summary>
    /// Priority Queue class.
    /// </summary>
    /// <typeparam name="T">Type of the object inserted in the queue.</typeparam>
    public class PriorityQueue<T>
    {
        /// <summary>
        /// Object used to protect various piece of code if need be.
        /// </summary>
        static readonly object m_sync = new object();

        /// <summary>
        /// Number of elements in all queues.
        /// </summary>
        private int m_queueSize;

        /// <summary>
        /// Container for all internal queues by priority.
        /// </summary>
        private Dictionary<QueuePriorities, Queue<T>> m_priorityQueue;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PriorityQueue{T}"/> class.
        /// </summary>
        public PriorityQueue()
        {
            m_priorityQueue = new Dictionary<QueuePriorities, Queue<T>>();

            // All three queues are created up front, so Enqueue and Dequeue always find them in
            // the dictionary.
            m_priorityQueue.Add(QueuePriorities.Expedite, new Queue<T>());
            m_priorityQueue.Add(QueuePriorities.Standard, new Queue<T>());
            m_priorityQueue.Add(QueuePriorities.Low, new Queue<T>());
        }

        /// <summary>
        /// Gets the number of items in the queue.
        /// </summary>
        public int Count
        {
            get
            {
                lock (m_sync)
                {
                    // Reads the separate counter rather than summing the inner queues.
                    return m_queueSize;
                }
            }
        }

        /// <summary>
        /// Dequeues the first item in the priority queue.
        /// </summary>
        /// <returns>The first item to be executed.</returns>
        public object Dequeue()
        {
            lock (m_sync)
            {
                if (m_priorityQueue[QueuePriorities.Expedite].Count > 0)
                {
                    m_queueSize--;
                    // Within one priority, items leave in the order they were added.
                    return m_priorityQueue[QueuePriorities.Expedite].Dequeue();
                }
                else if (m_priorityQueue[QueuePriorities.Standard].Count > 0)
                {
                    m_queueSize--;
                    return m_priorityQueue[QueuePriorities.Standard].Dequeue();
                }
                else
                {
                    // This is the last item in the queue.
                    if (!IsEmpty())
                    {
                        m_queueSize--;
                    }
                    // IsEmpty takes the same lock again, which Monitor allows. On an empty queue
                    // the counter stays at zero, and Queue.Dequeue throws
                    // InvalidOperationException.
                    return m_priorityQueue[QueuePriorities.Low].Dequeue();
                }
            }
        }

        /// <summary>
        /// Enqueue an item with the specified priority.
        /// </summary>
        /// <param name="priority">The priority.</param>
        /// <param name="item">The item.</param>
        public void Enqueue(QueuePriorities priority, T item)
        {
            lock (m_sync)
            {
                // The counter and the inner queue change under one lock, so Count always matches
                // the items held.
                m_queueSize++;
                m_priorityQueue[priority].Enqueue(item);
            }
        }

        /// <summary>
        /// Determines if the queue is empty.
        /// </summary>
        /// <returns>true if the queue is empty.</returns>
        public bool IsEmpty()
        {
            lock (m_sync)
            {
                return m_queueSize == 0;
            }
        }
    }
}
