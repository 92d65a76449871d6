// Stand-in for the SDK's collections (the framework assembly is not here): an observable collection of guids that
// answers Contains without a scan.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lantedor.Synergis.Common
{
    public class GuidObservableCollection : ObservableCollection<Guid>
    {
        private readonly Dictionary<Guid, int> m_counts = new Dictionary<Guid, int>();

        public new bool Contains(Guid item)
        {
            return m_counts.ContainsKey(item);
        }

        protected override void ClearItems()
        {
            m_counts.Clear();
            base.ClearItems();
        }

        protected override void InsertItem(int index, Guid item)
        {
            m_counts[item] = m_counts.TryGetValue(item, out int count) ? count + 1 : 1;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Forget(this[index]);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, Guid item)
        {
            Forget(this[index]);
            m_counts[item] = m_counts.TryGetValue(item, out int count) ? count + 1 : 1;
            base.SetItem(index, item);
        }

        private void Forget(Guid item)
        {
            if (m_counts.TryGetValue(item, out int count))
            {
                if (count > 1)
                {
                    m_counts[item] = count - 1;
                }
                else
                {
                    m_counts.Remove(item);
                }
            }
        }
    }
}
