// Stand-in for the SDK's security marking (the framework assembly is not here): the privileges a user needs for a task
// or a module.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Synergis.Common.Enumerations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = true)]
    public sealed class PrivilegeSecurityAttribute : Attribute
    {
        public PrivilegeSecurityAttribute(params string[] requiredPrivileges)
        {
            RequiredPrivileges = (requiredPrivileges ?? new string[0]).Select(p => new Guid(p)).ToList();
        }

        /// <summary>
        /// The privileges that are all needed.
        /// </summary>
        public IList<Guid> RequiredPrivileges { get; }
    }
}
