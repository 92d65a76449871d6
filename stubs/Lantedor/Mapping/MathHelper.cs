// Stand-in for the map engine SDK (not available here): numeric helpers.
namespace Lantedor.Mapping
{
    public static class MathHelper
    {
        /// <summary>
        /// The value kept within [min, max].
        /// </summary>
        public static double Clamp(double value, double min, double max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }
}
