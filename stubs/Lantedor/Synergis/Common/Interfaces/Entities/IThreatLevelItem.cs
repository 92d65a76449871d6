// Stand-in for the SDK's contracts (the framework assembly is not here): an item that shows one threat level.
namespace Lantedor.Synergis.Common.Interfaces.Entities
{
    public interface IThreatLevelItem : Lantedor.Synergis.Common.Interfaces.IEntityItem
    {
    }
}
