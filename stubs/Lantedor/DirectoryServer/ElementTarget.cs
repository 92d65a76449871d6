// Stand-in for the directory server's client objects (the directory server is not rebuilt here): answers the
// properties of an interface from the attributes of an element of the directory's data file (a property is the
// attribute of that name, first letter in either case, read in the property's type).
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Lantedor.DirectoryServer
{
    public sealed class ElementTarget : IDynamicMembers
    {
        public ElementTarget(XElement element)
        {
            Element = element;
        }

        public XElement Element { get; }

        public bool TryInvoke(MethodInfo method, object[] args, out object result)
        {
            result = null;
            if (!method.Name.StartsWith("get_") || args.Length != 0)
            {
                return false;
            }
            string property = method.Name.Substring(4);
            XAttribute attribute = Element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, property, StringComparison.OrdinalIgnoreCase));
            Type type = Nullable.GetUnderlyingType(method.ReturnType) ?? method.ReturnType;
            if (attribute == null)
            {
                result = method.ReturnType == typeof(string) ? string.Empty : method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
            }
            else
            {
                result = type.IsEnum ? Enum.Parse(type, attribute.Value, true) : TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, attribute.Value);
            }
            return true;
        }
    }
}
