// Stand-in for the framework (the framework assembly is not here): the image that stands for an entity type (the image catalogue key of the type's name, else the generic entity image).
using System;
using Lantedor.Sentinel.Common.Enumerations.Images;
namespace Lantedor.Synergis.Common.Enumerations
{
    public static class EntityTypeImageExtensions
    {
        public static SmallImage GetSmallImage(this EntityType type)
        {
            return Enum.TryParse(type.ToString(), out SmallImage image) ? image : SmallImage.None;
        }

        public static LargeImage GetLargeImage(this EntityType type)
        {
            return Enum.TryParse(type.ToString(), out LargeImage image) ? image : default(LargeImage);
        }
    }
}
