// Stand-in for the SDK's configuration contract (the framework assembly is not here): a page that configures an entity.
namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public interface IEntityConfigurationPage
    {
        /// <summary>The name of the page's tab.</summary>
        string Name { get; }

        /// <summary>The content of the page.</summary>
        System.Windows.UIElement View { get; }

        /// <summary>Shows the configuration of the entity.</summary>
        void Load(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity entity);

        /// <summary>Applies the changes made in the page to the entity; false when they cannot be applied.</summary>
        bool Save();
    }
}
