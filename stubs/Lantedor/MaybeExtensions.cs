// Stand-in for the framework's null-safe call helper (the framework assembly is not here).
using System;

namespace Lantedor
{
    public static class MaybeExtensions
    {
        /// <summary>
        /// Calls the action with the object unless it is null.
        /// </summary>
        public static void Maybe<T>(this T value, Action<T> action) where T : class
        {
            if (value != null)
            {
                action(value);
            }
        }
    }
}
