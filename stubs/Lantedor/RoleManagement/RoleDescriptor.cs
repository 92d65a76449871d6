// Stand-in for the framework's role catalogue (the framework assembly is not here): what the client knows of a type of
// role.
using System;

namespace Lantedor.RoleManagement
{
    public class RoleDescriptor
    {
        public RoleDescriptor(Guid roleType, bool canExecute)
        {
            RoleType = roleType;
            CanExecute = canExecute;
        }

        public Guid RoleType { get; }

        /// <summary>
        /// Whether roles of the type run on servers that the user designates.
        /// </summary>
        public bool CanExecute { get; }

        /// <summary>
        /// The oldest server version that runs roles of the type; null for any.
        /// </summary>
        public Version MinimumServerVersion { get; set; }

        /// <summary>
        /// The task categories whose configuration tasks show roles of the type.
        /// </summary>
        public System.Collections.Generic.IList<string> TaskCategories { get; } = new System.Collections.Generic.List<string>();
    }
}
