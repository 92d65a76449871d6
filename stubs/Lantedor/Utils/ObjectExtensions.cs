// Stand-in for the framework's conversion helpers (the framework assembly is not here): converts a value to a type,
// through the type's constructor taking the value when there is one, else by a plain conversion; default when neither works.
using System;

namespace Lantedor.Utils
{
    public static class ObjectExtensions
    {
        public static T SafeCast<T>(this object value)
        {
            if (value is T)
            {
                return (T)value;
            }
            if (value == null)
            {
                return default(T);
            }
            try
            {
                if (typeof(T).GetConstructor(new[] { value.GetType() }) != null)
                {
                    return (T)Activator.CreateInstance(typeof(T), value);
                }
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                return default(T);
            }
        }
    }
}
