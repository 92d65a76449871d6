/*
 * Three queue priority levels, declared from highest to lowest, so Expedite is 0 and Low is 2.
 */
namespace Lantedor.Platform.Maps.Tiles
{
    public enum QueuePriorities
    {
        Expedite,

        Standard,

        Low
    }
}
