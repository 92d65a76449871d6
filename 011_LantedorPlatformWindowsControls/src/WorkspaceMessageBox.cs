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
            EmoMessageBoxResult result = EmoMessageBox.Show(message, details, button1, button2, button3, null, image, input, ActiveWindow);

            // Asked for all the answers, the buttons give OK, Cancel and Yes in turn.
            if (input == EmoMessageBoxInput.All)
            {
                result.Input = result.Input == EmoMessageBoxInput.Button1 ? EmoMessageBoxInput.OK
                    : result.Input == EmoMessageBoxInput.Button3 ? EmoMessageBoxInput.Yes : EmoMessageBoxInput.Cancel;
                return result;
            }

            // Asked for an answer such as Ok or Yes, the first button gives it.
            bool isAnswer = input != EmoMessageBoxInput.None && input != EmoMessageBoxInput.Button1 && input != EmoMessageBoxInput.Button2 && input != EmoMessageBoxInput.Button3;
            if (isAnswer && result.Input == EmoMessageBoxInput.Button1)
            {
                result.Input = input;
            }
            return result;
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
        /// Asks the user a question over the active window of the workspace, with two buttons: the second one (the way
        /// out) answers EmoMessageBoxInput.FirstButton, the first one EmoMessageBoxInput.SecondButton.
        /// </summary>
        public static EmoMessageBoxResult Show(string message, string details, string button1, string button2, EmoMessageBoxImage image)
        {
            return EmoMessageBox.Show(message, details, button1, button2, image);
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
