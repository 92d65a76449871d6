/*
 * Editor tool contract that extends IEditorTool with a call receiving the entity dropped onto the
 * tool.
 */
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls.Editor.Tools;

namespace Lantedor.Platform.Maps.Editor.Tools
{
    public interface IDragDropEditorTool : IEditorTool
    {
        void SetDroppedEntity(IBOEntity entity);
    }
}
