// Stand-in for the WPF toolkit's waiting dialog (not available here): a window that shows messages while an operation
// runs, and closes once the operation no longer waits.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    public class EmoWaitingDlg : Window
    {
        bool m_isWaiting = true;

        public EmoWaitingDlg(string message)
        {
            Title = message;
            WaitingMessages.Add(message);
            Content = new ItemsControl { ItemsSource = WaitingMessages };
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        public ObservableCollection<string> WaitingMessages { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Whether the operation still runs; setting it to false closes the dialog.
        /// </summary>
        public bool IsWaiting
        {
            get { return m_isWaiting; }
            set
            {
                m_isWaiting = value;
                if (!value && IsVisible)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Shows the dialog, unless the operation already ended.
        /// </summary>
        public bool? ShowDialogIfNeeded()
        {
            return m_isWaiting ? ShowDialog() : true;
        }
    }
}
