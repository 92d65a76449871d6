// Stand-in for the SDK's set of entity type filters (the framework assembly is not here): the entity types (with their
// sub-types and custom types) that a search or a filter is narrowed to. An empty set narrows nothing: it includes
// every type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Synergis.Common.Enumerations
{
    public class EntityTypeDataFilterSet : IEnumerable<EntityTypeDataFilter>
    {
        private readonly List<EntityTypeDataFilter> m_filters = new List<EntityTypeDataFilter>();

        public EntityTypeDataFilterSet()
        {
        }

        public EntityTypeDataFilterSet(IEnumerable<EntityTypeDataFilter> filters)
        {
            m_filters.AddRange(filters);
        }

        public EntityTypeDataFilterSet(IEnumerable<EntityType> types)
        {
            foreach (EntityType type in types)
            {
                SetSubtypeFilter(type, null);
            }
        }

        public EntityTypeDataFilterSet(IEntityTypeCollection types)
        {
            foreach (EntityType type in types)
            {
                SetSubtypeFilter(type, types[type]);
            }
        }

        /// <summary>
        /// Gets whether the set narrows nothing.
        /// </summary>
        public bool IsEmpty => m_filters.Count == 0;

        /// <summary>
        /// Gets the entity types of the set.
        /// </summary>
        public ICollection<EntityType> EntityTypes => m_filters.Select(filter => filter.Type).Distinct().ToList();

        /// <summary>
        /// Gets the custom types that the set is narrowed to.
        /// </summary>
        public IEnumerable<Guid> CustomTypes => m_filters.Where(filter => filter.CustomType != Guid.Empty).Select(filter => filter.CustomType).Distinct();

        /// <summary>
        /// Gets the sub-types of a type of the set (empty: every sub-type), or null when the type is not in the set.
        /// </summary>
        public IList<byte> this[EntityType type]
        {
            get
            {
                List<EntityTypeDataFilter> filters = m_filters.Where(filter => filter.Type == type).ToList();
                return filters.Count == 0 ? null : filters.SelectMany(filter => filter.Subtypes).Distinct().ToList();
            }
        }

        public void Clear()
        {
            m_filters.Clear();
        }

        /// <summary>
        /// Whether the set includes every entity of the type (a filter of the type with no sub-type and no custom type).
        /// </summary>
        public bool ContainsAll(EntityType type)
        {
            return m_filters.Any(filter => filter.Type == type && filter.Subtypes.Count == 0 && filter.CustomType == Guid.Empty);
        }

        /// <summary>
        /// Narrows the custom entities of the set to the given custom types.
        /// </summary>
        public void IntersectCustomTypeWith(IEnumerable<Guid> customTypes)
        {
            if (m_filters.RemoveAll(filter => filter.Type == EntityType.CustomEntity && filter.CustomType == Guid.Empty) > 0)
            {
                m_filters.AddRange(customTypes.Distinct().Select(customType => new EntityTypeDataFilter(EntityType.CustomEntity, customType)));
            }
        }

        public bool ContainsAny(EntityType type)
        {
            return m_filters.Any(filter => filter.Type == type);
        }

        /// <summary>
        /// Gets whether the set includes the type, sub-types and custom type of <paramref name="value"/>.
        /// </summary>
        public bool Includes(EntityTypeDataFilter value)
        {
            return IsEmpty || m_filters.Any(filter => Includes(filter, value));
        }

        /// <summary>
        /// Narrows the type to the given sub-types (null or none: every sub-type), adding it when it is not in the set.
        /// </summary>
        public void SetSubtypeFilter(EntityType type, IList<byte> subtypes)
        {
            m_filters.RemoveAll(filter => filter.Type == type && filter.CustomType == Guid.Empty);
            m_filters.Add(new EntityTypeDataFilter(type, subtypes == null ? new byte[0] : subtypes.ToArray()));
        }

        /// <summary>
        /// Keeps the filters that <paramref name="other"/> includes too; an empty set takes the other's filters.
        /// </summary>
        public void IntersectWith(EntityTypeDataFilterSet other)
        {
            if (other == null || other.IsEmpty)
            {
                return;
            }
            if (IsEmpty)
            {
                m_filters.AddRange(other.m_filters);
                return;
            }
            m_filters.RemoveAll(filter => !other.Includes(filter));
        }

        public IEnumerator<EntityTypeDataFilter> GetEnumerator() => m_filters.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        static bool Includes(EntityTypeDataFilter filter, EntityTypeDataFilter value)
        {
            return filter.Type == value.Type
                && (filter.CustomType == Guid.Empty || filter.CustomType == value.CustomType)
                && (filter.Subtypes.Count == 0 || value.Subtypes.Count > 0 && value.Subtypes.IsSubsetOf(filter.Subtypes));
        }
    }
}
