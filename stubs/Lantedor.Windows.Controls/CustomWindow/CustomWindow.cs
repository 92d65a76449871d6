// Stand-in for the WPF toolkit (not available here): the toolkit's window with its own chrome.
using System.Windows;

namespace Lantedor.Windows.Controls.CustomWindow
{
    public class CustomWindow : Window, System.IDisposable
    {
        /// <summary>
        /// Closes the window if it is still open.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Centers the window on the screen of its owner (on the primary screen without owner).
        /// </summary>
        public void CenterInOwnerScreen()
        {
            Rect area = Owner == null
                ? SystemParameters.WorkArea
                : new Rect(Owner.Left, Owner.Top, Owner.ActualWidth, Owner.ActualHeight);
            Left = area.Left + (area.Width - Width) / 2;
            Top = area.Top + (area.Height - Height) / 2;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && IsLoaded)
            {
                Close();
            }
        }
    }
}
