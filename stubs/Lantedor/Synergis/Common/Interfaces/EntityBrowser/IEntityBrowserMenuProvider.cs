// Stand-in for the framework's entity browser contracts (the framework assembly is not here): fills the context menu of an entity browser.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Synergis.Common.Interfaces.EntityBrowser
{
    public interface IEntityBrowserMenuProvider
    {
        void Initialize(IWorkspace workspace);

        void AddMenuItems(IList items, IList<Guid> selectedEntities, UIElement target, bool supportSorting, bool addCustom);
    }
}
