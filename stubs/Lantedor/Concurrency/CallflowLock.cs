// Stand-in for the framework's call flow locks (the framework assembly is not here): a lock for call flows, taken in
// turn. Reading Lock queues this call flow's turn and returns the hold (disposing it gives the turn up or releases the
// lock); WaitIfLocked then waits, without blocking a thread, until that turn comes.
using System;
using System.Collections.Generic;

namespace Lantedor.Concurrency
{
    public sealed class CallflowLock : IDisposable
    {
        [ThreadStatic]
        private static Ticket s_lastTicket;

        private readonly object m_lock = new object();
        private readonly LinkedList<Ticket> m_queue = new LinkedList<Ticket>();
        private bool m_isDisposed;

        public CallflowLock(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Queues a turn for the call flow on this thread; dispose the result to give the turn (or the lock) back.
        /// </summary>
        public IDisposable Lock
        {
            get
            {
                var ticket = new Ticket(this);
                lock (m_lock)
                {
                    if (!m_isDisposed)
                    {
                        ticket.Node = m_queue.AddLast(ticket);
                    }
                }
                s_lastTicket = ticket;
                return ticket;
            }
        }

        /// <summary>
        /// Goes on once the turn last queued on this thread holds the lock (at once when it does already, or when the
        /// lock is disposed).
        /// </summary>
        public IContinuation WaitIfLocked()
        {
            Ticket ticket = s_lastTicket != null && s_lastTicket.Owner == this ? s_lastTicket : null;
            return new Waiter(this, ticket);
        }

        public void Dispose()
        {
            List<Ticket> waiting;
            lock (m_lock)
            {
                m_isDisposed = true;
                waiting = new List<Ticket>(m_queue);
                m_queue.Clear();
            }
            foreach (Ticket ticket in waiting)
            {
                ticket.Node = null;
                ticket.Grant();
            }
        }

        private void Release(Ticket ticket)
        {
            Ticket next = null;
            lock (m_lock)
            {
                if (ticket.Node == null)
                {
                    return;
                }
                bool wasHolder = m_queue.First == ticket.Node;
                m_queue.Remove(ticket.Node);
                ticket.Node = null;
                if (wasHolder && m_queue.First != null)
                {
                    next = m_queue.First.Value;
                }
            }
            next?.Grant();
        }

        private bool IsHolder(Ticket ticket)
        {
            lock (m_lock)
            {
                return ticket.Node == null || m_queue.First == ticket.Node;
            }
        }

        private sealed class Ticket : IDisposable
        {
            private readonly object m_sync = new object();
            private Action m_resume;
            private bool m_isGranted;

            public Ticket(CallflowLock owner)
            {
                Owner = owner;
            }

            public CallflowLock Owner { get; }

            public LinkedListNode<Ticket> Node { get; set; }

            public void Wait(Action resume)
            {
                lock (m_sync)
                {
                    if (!m_isGranted && !Owner.IsHolder(this))
                    {
                        m_resume = resume;
                        return;
                    }
                    m_isGranted = true;
                }
                resume();
            }

            public void Grant()
            {
                Action resume;
                lock (m_sync)
                {
                    m_isGranted = true;
                    resume = m_resume;
                    m_resume = null;
                }
                resume?.Invoke();
            }

            public void Dispose()
            {
                Owner.Release(this);
            }
        }

        private sealed class Waiter : IContinuation
        {
            private readonly CallflowLock m_owner;
            private readonly Ticket m_ticket;

            public Waiter(CallflowLock owner, Ticket ticket)
            {
                m_owner = owner;
                m_ticket = ticket;
            }

            public void Continue(Action resume)
            {
                if (m_ticket == null)
                {
                    resume();
                    return;
                }
                m_ticket.Wait(resume);
            }
        }
    }
}
