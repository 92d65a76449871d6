// Stand-in for the SDK's configuration contract (the framework assembly is not here): a page that configures an entity.
namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public interface IEntityConfigurationPage
    {
    }
}
