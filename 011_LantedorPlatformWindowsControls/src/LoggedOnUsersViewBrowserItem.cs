using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    public class LoggedOnUsersViewBrowserItem : BrowserItem
    {
        protected override string UniqueIdentifier
        {
            get { return " 0002" + base.UniqueIdentifier; }
        }

        public LoggedOnUsersViewBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
            : base(workspace, presenter, entity)
        {
        }
    }
}
