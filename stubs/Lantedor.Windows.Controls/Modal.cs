// Stand-in for the WPF toolkit (not available here): closes the modal host (a modal popup, else the window) that shows
// an element (the answer given is kept by none of them here).
using System.Windows;

namespace Lantedor.Windows.Controls
{
    public static class Modal
    {
        /// <summary>
        /// Closes the modal popup, else the window, that shows the element; false when the element is shown by neither.
        /// </summary>
        public static bool Close(DependencyObject element, EmoMessageBoxInput result)
        {
            ModalPopup popup = element as ModalPopup ?? DependencyObjectHelper.FindAncestor<ModalPopup>(element);
            if (popup != null)
            {
                popup.Close();
                return true;
            }
            Window window = element as Window ?? Window.GetWindow(element);
            if (window != null)
            {
                window.Close();
                return true;
            }
            return false;
        }
    }
}
