// Stand-in for the SDK's enumeration helpers (the framework assembly is not here): the icon of an entity type, called as
// Extension.GetSmallImage(type) (see EntityTypeImageExtensions for the extension method).
using Lantedor.Sentinel.Common.Enumerations.Images;

namespace Lantedor.Synergis.Common.Enumerations
{
    public static class Extension
    {
        public static SmallImage GetSmallImage(EntityType type)
        {
            return EntityTypeImageExtensions.GetSmallImage(type);
        }

        /// <summary>
        /// The attributes of type <typeparamref name="T"/> on the value's field (see EnumerationExtensions).
        /// </summary>
        public static T[] GetFieldAttributes<T>(System.Enum value) where T : System.Attribute
        {
            return EnumerationExtensions.GetFieldAttributes<T>(value);
        }
    }
}
