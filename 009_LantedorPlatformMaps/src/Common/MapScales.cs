/*
 * Named largest map scales (meters shown per screen meter) up to which a layer is shown: a district
 * view, and the whole globe.
 */
namespace Lantedor.Platform.Maps.Common
{
    public static class MapScales
    {
        public const double District = 5000;

        public const double Global = 100000000;
    }
}
