// Stand-in for the WPF toolkit (the framework assembly is not here): a popup that the user can pin to its window.
using System;
using System.Windows.Controls.Primitives;
namespace Lantedor.Windows.Controls
{
    public class PinnablePopup : Popup
    {
        /// <summary>
        /// Gets or sets the identifier by which the window finds the pinned popup again.
        /// </summary>
        public Guid UniqueId { get; set; }
    }
}
