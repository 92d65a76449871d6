// Stand-in for the SDK's entity type collection (the framework assembly is not here): entity types, each with the
// sub-types (role or external system types, as bytes) that narrow it; no sub-type means every sub-type.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Lantedor.Synergis.Common.Enumerations
{
    public interface IEntityTypeCollection : IList<EntityType>, INotifyCollectionChanged
    {
        /// <summary>
        /// The sub-types given for a type of the collection.
        /// </summary>
        IList<byte> this[EntityType type] { get; }

        void Add(EntityType type, IEnumerable<byte> subTypes);

        void Add(EntityType type, params byte[] subTypes);

        void AddRange(IEnumerable<EntityType> types);

        /// <summary>
        /// Removes the types (with their sub-types).
        /// </summary>
        void RemoveRange(IEnumerable<EntityType> types);

        void ClearSubtypes(EntityType type);

        /// <summary>
        /// Whether every type of the other collection is here, with its sub-types (a type here with no sub-types
        /// holds every sub-type of it).
        /// </summary>
        bool Contains(IEntityTypeCollection other);
    }
}
