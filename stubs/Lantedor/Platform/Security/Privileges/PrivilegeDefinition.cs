// Stand-in for the platform's privilege definitions (the framework assembly is not here): a privilege, as a privileges
// file defines it.
using System;

namespace Lantedor.Platform.Security.Privileges
{
    public class PrivilegeDefinition
    {
        public PrivilegeDefinition(Guid id, string name, PrivilegeType type, Guid parent)
        {
            Id = id;
            Name = name;
            Type = type;
            Parent = parent;
        }

        public Guid Id { get; }

        public string Name { get; }

        public PrivilegeType Type { get; }

        /// <summary>
        /// The group the privilege is listed under, Guid.Empty at the top.
        /// </summary>
        public Guid Parent { get; }
    }
}
