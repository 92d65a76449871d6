// Stand-in for the framework's role catalogue (the framework assembly is not here): the types of roles this client
// knows, those of the role type table (RoleGuids).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantedor.Sentinel.Common.Config.Define;

namespace Lantedor.RoleManagement
{
    public static class RolesProvider
    {
        private static readonly Dictionary<Guid, RoleDescriptor> s_descriptors = typeof(RoleGuids)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.FieldType == typeof(Guid))
            .Select(f => (Guid)f.GetValue(null))
            .Distinct()
            .ToDictionary(g => g, g => new RoleDescriptor(g, true));

        /// <summary>
        /// The types of roles the client knows.
        /// </summary>
        public static IList<Guid> Roles
        {
            get { return s_descriptors.Keys.ToList(); }
        }

        /// <summary>
        /// The types of roles whose tasks belong to the task category.
        /// </summary>
        public static IEnumerable<Guid> GetRolesForTaskCategory(string category)
        {
            return s_descriptors.Values.Where(d => d.TaskCategories.Contains(category)).Select(d => d.RoleType);
        }

        /// <summary>
        /// Whether the client knows the type of role.
        /// </summary>
        public static bool Contains(Guid roleType)
        {
            return s_descriptors.ContainsKey(roleType);
        }

        /// <summary>
        /// The descriptor of a type of role; for a type the client does not know, a descriptor of a role that does not run
        /// on designated servers when <paramref name="createIfUnknown"/> is set, otherwise null.
        /// </summary>
        public static RoleDescriptor GetRoleDescriptor(Guid roleType, bool createIfUnknown)
        {
            RoleDescriptor descriptor;
            if (s_descriptors.TryGetValue(roleType, out descriptor))
            {
                return descriptor;
            }
            return createIfUnknown ? new RoleDescriptor(roleType, false) : null;
        }
    }
}
