// Stand-in for the framework's entity browser contracts (the framework assembly is not here): the presenter that feeds an entity browser.
namespace Lantedor.Synergis.Common.Interfaces.EntityBrowser
{
    public interface IEntityBrowserPresenter
    {
    }
}
