// Stand-in for the framework's converters (the framework assembly is not here): the text shown for an enumeration value:
// the string resource of its Enumeration attribute, else its name.
using System;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Common.Core.Converters
{
    public static class EnumConverterExtensions
    {
        public static string ConvertEnumToText(this Enum value)
        {
            EnumerationAttribute attribute = value.GetEnumerationAttribute();
            return attribute != null && attribute.ResourceId != 0 ? TLanguage.GetString(attribute.ResourceId) : value.ToString();
        }
    }
}
