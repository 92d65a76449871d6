// Stand-in for the SDK's configuration contract (the framework assembly is not here): watches the items of the
// configuration task for the user.
namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public class TaskItemsMonitorUserFacade
    {
    }
}
