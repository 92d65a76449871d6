// Stand-in for the directory client's entity contract (the framework assembly is not here): an entity of a type that the
// system's users defined; its hierarchical children are other entities.
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOCustomEntity : IBOEntity
    {

        bool AddHierarchicalChildren(Guid child);

        bool RemoveHierarchicalChildren(Guid child);

        Guid CustomEntityType { get; }

        Lantedor.Synergis.Common.CustomEntityTypeDescriptor TypeDescriptor { get; }

        /// <summary>
        /// Whether the entity's custom type has all the given capabilities.
        /// </summary>
        bool HasCapabilities(Lantedor.Synergis.Common.Config.CustomEntityTypeCapabilities capabilities);
    }
}
