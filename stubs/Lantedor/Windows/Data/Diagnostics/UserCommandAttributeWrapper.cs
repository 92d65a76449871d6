// Stand-in for the framework's debug console (the framework assembly is not here): reads a user command attribute of a
// given type.
using System;

namespace Lantedor.Windows.Data.Diagnostics
{
    public class UserCommandAttributeWrapper<T> where T : Attribute
    {
        public UserCommandAttributeWrapper(Func<T, string> category)
        {
            Category = category;
        }

        public Func<T, string> Category { get; }
    }
}
