// Stand-in for the SDK's custom entity type description (the framework assembly is not here): a kind of entity that a
// plug-in defines, with its name and capabilities.
using System;
using Lantedor.Synergis.Common.Config;

namespace Lantedor.Synergis.Common
{
    public class CustomEntityTypeDescriptor
    {
        /// <summary>
        /// The description of a custom entity type that the system does not define: no capability.
        /// </summary>
        public static readonly CustomEntityTypeDescriptor Default = new CustomEntityTypeDescriptor(Guid.Empty, string.Empty, CustomEntityTypeCapabilities.None);

        public CustomEntityTypeDescriptor(Guid id, string name, CustomEntityTypeCapabilities capabilities)
        {
            Id = id;
            Name = name;
            Capabilities = capabilities;
        }

        public Guid Id { get; }

        public string Name { get; }

        public CustomEntityTypeCapabilities Capabilities { get; }

        public bool HasCapability(CustomEntityTypeCapabilities capability)
        {
            return (Capabilities & capability) == capability;
        }

        /// <summary>The custom entity types an entity of this type can hold.</summary>
        public System.Collections.Generic.IList<Guid> ChildCustomEntityTypesSupported { get; } = new System.Collections.Generic.List<Guid>();

        /// <summary>The entity types an entity of this type can hold.</summary>
        public System.Collections.Generic.IList<Lantedor.Synergis.Common.Enumerations.EntityType> ChildEntityTypesSupported { get; } = new System.Collections.Generic.List<Lantedor.Synergis.Common.Enumerations.EntityType>();
    }
}
