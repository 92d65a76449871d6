// Stand-in for the framework's weak event list (the framework assembly is not here): handlers held by weak reference,
// so that a subscriber does not stay alive through the event source.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lantedor.Utils
{
    public sealed class WeakMulticastDelegate
    {
        readonly List<Entry> m_entries = new List<Entry>();

        sealed class Entry
        {
            public WeakReference Target;
            public MethodInfo Method;
            public bool IsStatic;

            public bool Matches(Delegate handler)
            {
                return Method == handler.Method && (IsStatic ? handler.Target == null : ReferenceEquals(Target.Target, handler.Target));
            }
        }

        /// <summary>
        /// Adds the handlers of <paramref name="handler"/> that the list does not hold yet; returns the list (a new one when
        /// <paramref name="list"/> is null).
        /// </summary>
        public static WeakMulticastDelegate CombineUnique(WeakMulticastDelegate list, Delegate handler)
        {
            if (handler == null)
            {
                return list;
            }
            list = list ?? new WeakMulticastDelegate();
            foreach (Delegate single in handler.GetInvocationList())
            {
                list.m_entries.RemoveAll(e => !e.IsStatic && !e.Target.IsAlive);
                if (!list.m_entries.Any(e => e.Matches(single)))
                {
                    list.m_entries.Add(new Entry { Target = new WeakReference(single.Target), Method = single.Method, IsStatic = single.Target == null });
                }
            }
            return list;
        }

        /// <summary>
        /// Removes the handlers of <paramref name="handler"/>; returns null once the list is empty.
        /// </summary>
        public static WeakMulticastDelegate Remove(WeakMulticastDelegate list, Delegate handler)
        {
            if (list == null || handler == null)
            {
                return list;
            }
            foreach (Delegate single in handler.GetInvocationList())
            {
                list.m_entries.RemoveAll(e => e.Matches(single) || (!e.IsStatic && !e.Target.IsAlive));
            }
            return list.m_entries.Count == 0 ? null : list;
        }

        /// <summary>
        /// Calls each handler whose target is alive. A handler of the (sender, e) form given only the event data gets a
        /// null sender. An exception of one handler does not stop the others; the first one is rethrown at the end.
        /// </summary>
        public void InvokeSafe(params object[] args)
        {
            Exception first = null;
            foreach (Entry entry in m_entries.ToList())
            {
                object target = entry.IsStatic ? null : entry.Target.Target;
                if (!entry.IsStatic && target == null)
                {
                    m_entries.Remove(entry);
                    continue;
                }
                object[] actual = args ?? new object[0];
                int count = entry.Method.GetParameters().Length;
                if (count == actual.Length + 1)
                {
                    actual = new object[] { null }.Concat(actual).ToArray();
                }
                try
                {
                    entry.Method.Invoke(target, actual);
                }
                catch (TargetInvocationException ex)
                {
                    first = first ?? ex.InnerException;
                }
            }
            if (first != null)
            {
                throw first;
            }
        }
    }
}
