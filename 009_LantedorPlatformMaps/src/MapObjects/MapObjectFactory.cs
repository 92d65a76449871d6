/*
 * Creates an empty map object from its type id: the map object class of this module whose MapObject
 * attribute carries that id. Unknown ids give null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantedor.Platform.Maps.Common;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.MapObjects
{
    public static class MapObjectFactory
    {
        private static readonly Lazy<Dictionary<Guid, Type>> s_types = new Lazy<Dictionary<Guid, Type>>(() =>
            LoadableTypes()
                .Where(IsMapObjectClass)
                .Select(t => new { Type = t, Attribute = t.GetCustomAttribute<MapObjectAttribute>() })
                .Where(t => t.Attribute != null)
                .ToDictionary(t => t.Attribute.TypeId, t => t.Type));

        /// <summary>
        /// The types of this module that load (without the views where their assemblies are missing).
        /// </summary>
        private static IEnumerable<Type> LoadableTypes()
        {
            try
            {
                return typeof(MapObject).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        private static bool IsMapObjectClass(Type type)
        {
            try
            {
                return typeof(MapObject).IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        public static IMapObject CreateMapObject(Guid type)
        {
            Type mapObjectType;
            return s_types.Value.TryGetValue(type, out mapObjectType) ? (IMapObject)Activator.CreateInstance(mapObjectType) : null;
        }
    }
}
