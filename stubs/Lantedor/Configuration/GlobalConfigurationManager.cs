// Stand-in for the framework's configuration API (not available here): builds a settings object from the
// program's configuration file: <configuration><SectionName><className attribute="value"/></SectionName>,
// where className is the class's ConfigurationClass name; a setting that is not given takes its default.
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Lantedor.Configuration
{
    public static class GlobalConfigurationManager
    {
        public static T GetConfigurationSection<T>(string sectionName) where T : new()
        {
            var section = new T();
            XElement element = FindElement(sectionName, typeof(T).GetCustomAttribute<ConfigurationClassAttribute>()?.DefaultName ?? typeof(T).Name);
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var attribute = property.GetCustomAttribute<ConfigurationPropertyAttribute>();
                if (attribute == null || !property.CanWrite)
                {
                    continue;
                }
                string name = attribute.Name ?? property.Name;
                XAttribute given = element?.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
                if (given != null)
                {
                    property.SetValue(section, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromString(null, CultureInfo.InvariantCulture, given.Value));
                }
                else if (attribute.DefaultValue != null)
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
                    property.SetValue(section, property.PropertyType.IsInstanceOfType(attribute.DefaultValue)
                        ? attribute.DefaultValue
                        : converter.ConvertFrom(null, CultureInfo.InvariantCulture, attribute.DefaultValue));
                }
            }
            return section;
        }

        static XElement FindElement(string sectionName, string className)
        {
            string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return null;
            }
            XElement section = XDocument.Load(file).Root?.Element(sectionName);
            return section?.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, className, StringComparison.OrdinalIgnoreCase));
        }
    }
}
