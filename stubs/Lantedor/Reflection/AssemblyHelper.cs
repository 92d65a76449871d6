// Stand-in for the framework's plug-in discovery (the framework assembly is not here): the types of the plug-in
// assemblies beside the program that implement a contract.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Lantedor.Reflection
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// The concrete classes assignable to <paramref name="baseType"/> in the assemblies of the program's folder whose
        /// file name matches <paramref name="searchPattern"/> (such as Lantedor.Mapping.Engine.*.dll). An assembly
        /// or a type that cannot be loaded is skipped.
        /// </summary>
        public static IEnumerable<Type> GetTypes(string searchPattern, Type baseType)
        {
            var types = new List<Type>();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            if (!Directory.Exists(folder))
            {
                return types;
            }
            foreach (string file in Directory.GetFiles(folder, searchPattern))
            {
                Type[] assemblyTypes;
                try
                {
                    assemblyTypes = Assembly.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException exception)
                {
                    assemblyTypes = exception.Types;
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (Type type in assemblyTypes)
                {
                    try
                    {
                        if (type != null && type.IsClass && !type.IsAbstract && baseType.IsAssignableFrom(type))
                        {
                            types.Add(type);
                        }
                    }
                    catch (TypeLoadException)
                    {
                        // A type whose base or fields cannot be loaded here (WPF under Mono) is skipped like its assembly.
                    }
                }
            }
            return types;
        }
    }
}
