// Stand-in for the framework's handles (the framework assembly is not here): counts the handles of one object and tells
// it when the last one is released.
using System;
using System.Collections.Generic;

namespace Lantedor
{
    public sealed class HandleStore<T> where T : class
    {
        private readonly object m_lock = new object();
        private readonly bool m_trackAllocation;
        private readonly List<Handle<T>> m_handles = new List<Handle<T>>();

        public HandleStore(T owner, bool trackAllocation)
        {
            Owner = owner;
            m_trackAllocation = trackAllocation;
        }

        public T Owner { get; }

        public Handle<T> GetHandle()
        {
            var handle = new Handle<T>(this, m_trackAllocation ? Environment.StackTrace : null);
            lock (m_lock)
            {
                m_handles.Add(handle);
            }
            return handle;
        }

        public int HandleCount()
        {
            lock (m_lock)
            {
                return m_handles.Count;
            }
        }

        internal void OnReleased(Handle<T> handle, string reason)
        {
            bool isLast;
            lock (m_lock)
            {
                m_handles.Remove(handle);
                isLast = m_handles.Count == 0;
            }
            if (isLast)
            {
                (Owner as IHandlable<T>)?.NotifyOnNoHandle();
            }
        }
    }
}
