// Stand-in for the WPF data toolkit (the framework assembly is not here): a dictionary whose values, in the order they were
// added, form an observable collection that a list can show.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lantedor.Windows.Data
{
    public class ObservableDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> m_dictionary = new Dictionary<TKey, TValue>();
        private readonly ObservableCollection<TValue> m_values = new ObservableCollection<TValue>();

        public ICollection<TKey> Keys => m_dictionary.Keys;

        public ObservableCollection<TValue> Values => m_values;

        public void Add(TKey key, TValue value)
        {
            m_dictionary.Add(key, value);
            m_values.Add(value);
        }

        public void Clear()
        {
            m_dictionary.Clear();
            m_values.Clear();
        }

        public bool Remove(TKey key)
        {
            if (!m_dictionary.TryGetValue(key, out TValue value))
            {
                return false;
            }
            m_dictionary.Remove(key);
            m_values.Remove(value);
            return true;
        }

        /// <summary>
        /// Replaces the value of a key where it stands in the values.
        /// </summary>
        public void Replace(TKey key, TValue value)
        {
            if (m_dictionary.TryGetValue(key, out TValue old))
            {
                int index = m_values.IndexOf(old);
                m_dictionary[key] = value;
                m_values[index] = value;
            }
            else
            {
                Add(key, value);
            }
        }

        /// <summary>
        /// The value of the key (KeyNotFoundException when the dictionary has no such key).
        /// </summary>
        public TValue this[TKey key] => m_dictionary[key];
    }
}
