// Stand-in for the framework's debug console marker (the framework assembly is not here): the command group a debug
// method is listed under.
using System;

namespace Lantedor
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class UserCommandAttribute : Attribute
    {
        public UserCommandAttribute(string group)
        {
            Group = group;
        }

        public string Group { get; }
    }
}
