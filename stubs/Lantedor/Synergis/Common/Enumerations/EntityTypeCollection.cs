// Stand-in for the SDK's entity type collection (the framework assembly is not here): an ordered set of entity types with
// their sub-types (see IEntityTypeCollection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Lantedor.Synergis.Common.Enumerations
{
    public class EntityTypeCollection : IEntityTypeCollection, ICloneable
    {
        private readonly List<EntityType> m_types = new List<EntityType>();
        private readonly Dictionary<EntityType, List<byte>> m_subTypes = new Dictionary<EntityType, List<byte>>();

        public EntityTypeCollection()
        {
        }

        public EntityTypeCollection(IEnumerable<EntityType> types)
        {
            if (types != null)
            {
                AddRange(types);
            }
        }

        /// <summary>
        /// Raised when types are added or removed, or when the sub-types of a type change (as a reset).
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => m_types.Count;

        public bool IsReadOnly => false;

        public EntityType this[int index]
        {
            get { return m_types[index]; }
            set
            {
                EntityType old = m_types[index];
                m_subTypes.Remove(old);
                m_types[index] = value;
                m_subTypes[value] = new List<byte>();
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
            }
        }

        public IList<byte> this[EntityType type]
        {
            get { return m_subTypes.TryGetValue(type, out List<byte> subTypes) ? subTypes : new List<byte>(); }
        }

        public void Add(EntityType type)
        {
            Add(type, null);
        }

        /// <summary>
        /// Adds the type, or adds the sub-types to a type that is there already.
        /// </summary>
        public void Add(EntityType type, IEnumerable<byte> subTypes)
        {
            bool added = false;
            if (!m_subTypes.TryGetValue(type, out List<byte> list))
            {
                list = new List<byte>();
                m_subTypes.Add(type, list);
                m_types.Add(type);
                added = true;
            }
            int before = list.Count;
            if (subTypes != null)
            {
                list.AddRange(subTypes.Where(subType => !list.Contains(subType)).ToList());
            }
            if (added)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, type, m_types.Count - 1));
            }
            else if (list.Count != before)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public void Add(EntityType type, params byte[] subTypes)
        {
            Add(type, (IEnumerable<byte>)subTypes);
        }

        /// <summary>
        /// Removes the sub-types of a type, so that every sub-type of it matches.
        /// </summary>
        public void ClearSubtypes(EntityType type)
        {
            if (m_subTypes.TryGetValue(type, out List<byte> subTypes) && subTypes.Count > 0)
            {
                subTypes.Clear();
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Adds the types; from another collection, their sub-types come along.
        /// </summary>
        public void AddRange(IEnumerable<EntityType> types)
        {
            var collection = types as IEntityTypeCollection;
            foreach (EntityType type in types.ToList())
            {
                Add(type, collection != null ? collection[type] : null);
            }
        }

        public void RemoveRange(IEnumerable<EntityType> types)
        {
            foreach (EntityType type in types.ToList())
            {
                Remove(type);
            }
        }

        public object Clone()
        {
            return new EntityTypeCollection(this);
        }

        public void Clear()
        {
            m_types.Clear();
            m_subTypes.Clear();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(EntityType item) => m_subTypes.ContainsKey(item);

        public bool Contains(IEntityTypeCollection other)
        {
            if (other == null)
            {
                return false;
            }
            foreach (EntityType type in other)
            {
                if (!m_subTypes.TryGetValue(type, out List<byte> mine))
                {
                    return false;
                }
                if (mine.Count > 0)
                {
                    IList<byte> theirs = other[type];
                    if (theirs.Count == 0 || theirs.Any(subType => !mine.Contains(subType)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public void CopyTo(EntityType[] array, int arrayIndex) => m_types.CopyTo(array, arrayIndex);

        public IEnumerator<EntityType> GetEnumerator() => m_types.GetEnumerator();

        public int IndexOf(EntityType item) => m_types.IndexOf(item);

        public void Insert(int index, EntityType item)
        {
            if (!Contains(item))
            {
                m_types.Insert(index, item);
                m_subTypes.Add(item, new List<byte>());
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            }
        }

        public bool Remove(EntityType item)
        {
            int index = m_types.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            m_subTypes.Remove(item);
            m_types.RemoveAt(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return true;
        }

        public void RemoveAt(int index) => Remove(m_types[index]);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }
    }
}
