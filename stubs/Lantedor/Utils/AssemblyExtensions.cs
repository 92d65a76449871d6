// Stand-in for the framework's reflection helpers (the framework assembly is not here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lantedor.Utils
{
    public static class AssemblyExtensions
    {
        /// <summary>
        /// The types of the assembly that can be loaded: a type whose dependencies are missing is left out instead of
        /// failing the whole call.
        /// </summary>
        public static IList<Type> SafeGetTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null).ToList();
            }
        }
    }
}
