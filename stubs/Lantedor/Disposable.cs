// Stand-in for the framework's disposable base class (the framework assembly is not here): Dispose runs OnDispose once, then disposes the members added to it.
using System;
using System.Threading;

namespace Lantedor
{
    public abstract class Disposable : IDisposable
    {
        int m_disposed;
        readonly System.Collections.Generic.List<IDisposable> m_members = new System.Collections.Generic.List<IDisposable>();

        public bool IsDisposed => m_disposed != 0;

        public void Dispose()
        {
            if (Interlocked.Exchange(ref m_disposed, 1) == 0)
            {
                OnDispose();
                IDisposable[] members;
                lock (m_members)
                {
                    members = m_members.ToArray();
                    m_members.Clear();
                }
                foreach (IDisposable member in members)
                {
                    member.Dispose();
                }
                GC.SuppressFinalize(this);
            }
        }

        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// An object disposed with this one, after OnDispose.
        /// </summary>
        protected void AddDisposableMember(IDisposable member)
        {
            lock (m_members)
            {
                m_members.Add(member);
            }
        }
    }
}
