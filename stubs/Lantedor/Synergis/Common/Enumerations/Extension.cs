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
    }
}
