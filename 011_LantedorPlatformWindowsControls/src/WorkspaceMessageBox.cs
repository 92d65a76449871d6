using System;
using System.Linq;
using System.Windows;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Shows the message boxes of the workspace over its active window.
    /// </summary>
    public static class WorkspaceMessageBox
    {
        /// <summary>
        /// Shows a message over the active window of the workspace.
        /// </summary>
        public static void Show(string message, string details, string caption, EmoMessageBoxImage image)
        {
            EmoMessageBox.Show(message, details, caption, image, ActiveWindow);
        }

        /// <summary>
        /// Shows a message over the active window of the workspace, which closes by itself after the timeout.
        /// </summary>
        public static void Show(string message, string details, string caption, EmoMessageBoxImage image, TimeSpan timeout)
        {
            EmoMessageBox.Show(message, details, caption, image, timeout);
        }

        /// <summary>
        /// Asks the user over the active window of the workspace, with up to three buttons; the result tells which one
        /// the user chose.
        /// </summary>
        public static EmoMessageBoxResult Show(string message, string details, string button1, string button2, string button3, EmoMessageBoxImage image, EmoMessageBoxInput input)
        {
            return EmoMessageBox.Show(message, details, button1, button2, button3, null, image, input, ActiveWindow);
        }

        /// <summary>
        /// Asks the user over the active window of the workspace, with two buttons; the result tells which one the user
        /// chose.
        /// </summary>
        public static EmoMessageBoxResult Show(string message, string details, string button1, string button2, EmoMessageBoxImage image, EmoMessageBoxInput input)
        {
            return Show(message, details, button1, button2, null, image, input);
        }

        /// <summary>
        /// Asks the user a question over the active window of the workspace, with two buttons.
        /// </summary>
        public static EmoMessageBoxResult Show(string message, string details, string button1, string button2, EmoMessageBoxImage image)
        {
            return Show(message, details, button1, button2, null, image, EmoMessageBoxInput.None);
        }

        /// <summary>
        /// Gets the active window of the application, or its main window.
        /// </summary>
        private static Window ActiveWindow
        {
            get
            {
                var application = System.Windows.Application.Current;
                return application == null ? null : application.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive) ?? application.MainWindow;
            }
        }
    }
}
