// Stand-in for the SDK's security marking (the framework assembly is not here): privileges of which a user needs one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Synergis.Common.Enumerations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = true)]
    public sealed class AnyRequiredPrivilegesAttribute : Attribute
    {
        public AnyRequiredPrivilegesAttribute(params string[] privileges)
        {
            Privileges = (privileges ?? new string[0]).Select(p => new Guid(p)).ToList();
        }

        public IList<Guid> Privileges { get; }
    }
}
