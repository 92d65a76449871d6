/*
 * Base of the items of the map designer's toolbar: a templated control that knows the designer
 * surface it acts on, which the toolbar sets when it adds the item.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Maps.Designer.ToolbarItems
{
    public abstract class MapToolbarItem : Control
    {
        /// <summary>
        /// The designer surface the item acts on.
        /// </summary>
        public UIElement Designer { get; set; }
    }
}
