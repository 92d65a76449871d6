/*
 * Base of the map objects of units (access control, intrusion, video units) placed on a map.
 */
namespace Lantedor.Platform.Maps.MapObjects
{
    public abstract class MOUnit : MOEntity
    {
    }
}
