// Stand-in for the framework's debug console (the framework assembly is not here): reads a debug method attribute of a
// given type.
using System;

namespace Lantedor.Windows.Data.Diagnostics
{
    public class DebugMethodAttributeWrapper<T> where T : Attribute
    {
        public DebugMethodAttributeWrapper(Func<T, string> displayName, Func<T, string> description, Func<T, bool> isHidden, Func<T, bool> isSecured)
        {
            DisplayName = displayName;
            Description = description;
            IsHidden = isHidden;
            IsSecured = isSecured;
        }

        public Func<T, string> DisplayName { get; }

        public Func<T, string> Description { get; }

        public Func<T, bool> IsHidden { get; }

        public Func<T, bool> IsSecured { get; }
    }
}
