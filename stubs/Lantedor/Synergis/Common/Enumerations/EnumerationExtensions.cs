// Stand-in for the SDK's enumeration helpers (the framework assembly is not here): reads the metadata attribute of an
// enumeration value.
using System;
using System.Reflection;

namespace Lantedor.Synergis.Common.Enumerations
{
    public static class EnumerationExtensions
    {
        /// <summary>
        /// Returns the <see cref="EnumerationAttribute"/> of the value's field, or null when it has none.
        /// </summary>
        public static EnumerationAttribute GetEnumerationAttribute(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            return field == null ? null : field.GetCustomAttribute<EnumerationAttribute>();
        }

        /// <summary>
        /// Returns the <see cref="EnumerationAttribute"/> of the value's field, or null. Unless <paramref name="ignoreFlags"/>
        /// is set, a combination of flags that no single member names has none.
        /// </summary>
        public static EnumerationAttribute GetEnumerationAttribute(this Enum value, bool ignoreFlags)
        {
            string name = Enum.GetName(value.GetType(), value);
            if (name == null && ignoreFlags)
            {
                name = value.ToString().Split(',')[0].Trim();
            }
            FieldInfo field = name == null ? null : value.GetType().GetField(name);
            return field == null ? null : field.GetCustomAttribute<EnumerationAttribute>();
        }

        /// <summary>
        /// Returns the attributes of type <typeparamref name="T"/> on the value's field (none for a value no member names).
        /// </summary>
        public static T[] GetFieldAttributes<T>(this Enum value) where T : Attribute
        {
            string name = value == null ? null : Enum.GetName(value.GetType(), value);
            FieldInfo field = name == null ? null : value.GetType().GetField(name);
            return field == null ? new T[0] : (T[])field.GetCustomAttributes(typeof(T), false);
        }

        /// <summary>
        /// Returns the <see cref="ParentEnumerationAttribute"/> of the value's field, or null when it has none.
        /// </summary>
        public static ParentEnumerationAttribute GetParentEnumerationAttribute(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            return field == null ? null : field.GetCustomAttribute<ParentEnumerationAttribute>();
        }

        /// <summary>
        /// The values of the value's enumeration type.
        /// </summary>
        public static Array GetValues(this Enum value)
        {
            return Enum.GetValues(value.GetType());
        }

        /// <summary>
        /// The description of the value's field (its DescriptionAttribute), else the value's name.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            string name = Enum.GetName(value.GetType(), value);
            FieldInfo field = name == null ? null : value.GetType().GetField(name);
            var description = field == null ? null : field.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>();
            return description != null ? description.Description : value.ToString();
        }

        /// <summary>
        /// The attribute of a type that marks the enumeration value, or null.
        /// </summary>
        public static T GetAttributeOfType<T>(this System.Enum value) where T : System.Attribute
        {
            System.Reflection.FieldInfo field = value.GetType().GetField(value.ToString());
            return field == null ? null : (T)System.Attribute.GetCustomAttribute(field, typeof(T));
        }

        /// <summary>
        /// Whether the logged-on user of the proxy holds the privileges the value's field requires: all those of its
        /// PrivilegeSecurity attributes and one of each AnyRequiredPrivileges attribute.
        /// </summary>
        public static bool CheckEnumFieldPrivilege(this Enum value, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy)
        {
            if (proxy.IsAdministrator)
            {
                return true;
            }
            foreach (PrivilegeSecurityAttribute attribute in value.GetFieldAttributes<PrivilegeSecurityAttribute>())
            {
                foreach (Guid privilege in attribute.RequiredPrivileges)
                {
                    if (!proxy.SecurityManager.GetPrivilegeInfo(privilege).IsGranted)
                    {
                        return false;
                    }
                }
            }
            foreach (AnyRequiredPrivilegesAttribute attribute in value.GetFieldAttributes<AnyRequiredPrivilegesAttribute>())
            {
                bool granted = false;
                foreach (Guid privilege in attribute.Privileges)
                {
                    granted |= proxy.SecurityManager.GetPrivilegeInfo(privilege).IsGranted;
                }
                if (!granted)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
