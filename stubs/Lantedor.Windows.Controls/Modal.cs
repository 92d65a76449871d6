// Stand-in for the WPF toolkit (not available here): closes the modal host (a modal popup, else the window) that shows
// an element, with the answer given.
using System.Windows;

namespace Lantedor.Windows.Controls
{
    public static class Modal
    {
        public static readonly DependencyProperty ResultProperty = DependencyProperty.RegisterAttached("Result", typeof(EmoMessageBoxInput), typeof(Modal),
            new PropertyMetadata(EmoMessageBoxInput.None));

        /// <summary>
        /// The answer its modal host was closed with.
        /// </summary>
        public static EmoMessageBoxInput GetResult(DependencyObject host)
        {
            return (EmoMessageBoxInput)host.GetValue(ResultProperty);
        }

        /// <summary>
        /// Closes the modal popup, else the window, that shows the element, and keeps the answer on it; false when the
        /// element is shown by neither.
        /// </summary>
        public static bool Close(DependencyObject element, EmoMessageBoxInput result)
        {
            ModalPopup popup = element as ModalPopup ?? DependencyObjectHelper.FindAncestor<ModalPopup>(element);
            if (popup != null)
            {
                popup.SetValue(ResultProperty, result);
                popup.Close();
                return true;
            }
            Window window = element as Window ?? Window.GetWindow(element);
            if (window != null)
            {
                window.SetValue(ResultProperty, result);
                window.Close();
                return true;
            }
            return false;
        }
    }
}
