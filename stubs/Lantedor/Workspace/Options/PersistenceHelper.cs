// Stand-in for the workspace host's options persistence (the host framework is not here): the XML serialization of
// the options of an extension that one kind of persistence saves.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Lantedor.Windows.Data.Options;

namespace Lantedor.Workspace.Options
{
    public static class PersistenceHelper
    {
        /// <summary>
        /// Overrides that leave out of the XML every read-write property of <paramref name="type"/> that none of the
        /// persistence attributes (exact types) marks. <paramref name="isEmpty"/> tells that no property is marked.
        /// </summary>
        public static XmlAttributeOverrides CreateOverridesAttribute(Type type, List<Type> persistenceAttributes, out bool isEmpty)
        {
            var overrides = new XmlAttributeOverrides();
            isEmpty = true;
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                if (IsPersisted(property, persistenceAttributes))
                {
                    isEmpty = false;
                }
                else
                {
                    overrides.Add(property.DeclaringType, property.Name, new XmlAttributes { XmlIgnore = true });
                }
            }
            return overrides;
        }

        /// <summary>
        /// Whether one of the persistence attributes (exact types) marks the property.
        /// </summary>
        public static bool IsPersisted(PropertyInfo property, ICollection<Type> persistenceAttributes)
        {
            return property.GetCustomAttributes(typeof(PersistenceAttribute), true).Any(attribute => persistenceAttributes.Contains(attribute.GetType()));
        }
    }
}
