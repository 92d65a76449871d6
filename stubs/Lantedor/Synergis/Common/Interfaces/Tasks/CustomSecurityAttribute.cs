// Stand-in for the SDK's task marking (the framework assembly is not here): a custom privilege a task type needs.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tasks
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CustomSecurityAttribute : Attribute
    {
        public CustomSecurityAttribute(string privilege)
        {
            Privilege = new Guid(privilege);
        }

        public Guid Privilege { get; }
    }
}
