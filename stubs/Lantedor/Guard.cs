// Stand-in for the framework's argument checks (the framework assembly is not here).
using System;

namespace Lantedor
{
    public static class Guard
    {
        public static void ArgumentNotNullOrEmptyString(string argument, string argumentName)
        {
            if (string.IsNullOrEmpty(argument))
            {
                throw new ArgumentException("The value cannot be null or empty.", argumentName);
            }
        }

        public static void ArgumentNotNull(object argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        public static void NotNull(object argument, string argumentName)
        {
            ArgumentNotNull(argument, argumentName);
        }
    }
}
