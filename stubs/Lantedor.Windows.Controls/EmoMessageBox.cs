// Stand-in for the WPF toolkit's message box (not available here): shows the message, its details and caption in a
// plain WPF message box when a WPF application runs, else writes them to the error output.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Lantedor.Windows.Controls
{
    public static class EmoMessageBox
    {
        public static void Show(string message, string details, string caption, EmoMessageBoxImage image)
        {
            string text = string.IsNullOrEmpty(details) ? message : message + Environment.NewLine + details;
            try
            {
                if (ShowInApplication(text, caption, image))
                {
                    return;
                }
            }
            catch (FileNotFoundException)
            {
                // No WPF here (Mono): the text goes to the error output.
            }
            catch (TypeLoadException)
            {
            }
            Console.Error.WriteLine("{0}: {1}", caption, text);
        }

        /// <summary>
        /// Shows an error: its message, with the exception's full text as details.
        /// </summary>
        public static void ShowException(Exception exception)
        {
            Show(exception.Message, exception.ToString(), exception.GetType().Name, EmoMessageBoxImage.Error);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool ShowInApplication(string text, string caption, EmoMessageBoxImage image)
        {
            if (Application.Current == null)
            {
                return false;
            }
            MessageBoxImage icon = image == EmoMessageBoxImage.Error ? MessageBoxImage.Error
                : image == EmoMessageBoxImage.Warning ? MessageBoxImage.Warning
                : image == EmoMessageBoxImage.Question ? MessageBoxImage.Question
                : image == EmoMessageBoxImage.Information ? MessageBoxImage.Information : MessageBoxImage.None;
            MessageBox.Show(text, caption, MessageBoxButton.OK, icon);
            return true;
        }

        /// <summary>
        /// Shows a message over an owner window (the active window when null).
        /// </summary>
        public static void Show(string message, string details, string caption, EmoMessageBoxImage image, Window owner)
        {
            Show(message, details, caption, image);
        }

        /// <summary>
        /// Asks with up to two buttons (an empty text is left out) over an owner window; the answer is the button pressed.
        /// </summary>
        public static EmoMessageBoxResult Show(string message, string details, string button1, string button2, EmoMessageBoxImage image, EmoMessageBoxInput input, Window owner)
        {
            return Show(message, details, button1, button2, null, null, image, input);
        }

        /// <summary>
        /// Asks with up to three buttons (empty texts are left out) and, with EmoMessageBoxInput.Optional, a check box;
        /// without a WPF application the first button is the answer.
        /// </summary>
        public static EmoMessageBoxResult Show(string message, string details, string button1, string button2, string button3, string optional, EmoMessageBoxImage image, EmoMessageBoxInput input)
        {
            try
            {
                EmoMessageBoxResult? result = AskInApplication(message, details, new[] { button1, button2, button3 }, input == EmoMessageBoxInput.Optional ? optional : null);
                if (result != null)
                {
                    return result.Value;
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (TypeLoadException)
            {
            }
            Console.Error.WriteLine("{0}{1}{2} [{3}]", message, string.IsNullOrEmpty(details) ? string.Empty : Environment.NewLine, details, button1);
            return new EmoMessageBoxResult(EmoMessageBoxInput.Button1, false);
        }

        /// <summary>
        /// Asks as the overload without owner does, over an owner window (the main window when null); with
        /// EmoMessageBoxInput.CheckboxOnly the optional check box shows too.
        /// </summary>
        public static EmoMessageBoxResult Show(string message, string details, string button1, string button2, string button3, string optional, EmoMessageBoxImage image, EmoMessageBoxInput input, Window owner)
        {
            return Show(message, details, button1, button2, button3, optional, image, input == EmoMessageBoxInput.CheckboxOnly ? EmoMessageBoxInput.Optional : input);
        }

        /// <summary>
        /// Asks with up to three buttons, the details given as a document (shown as its text).
        /// </summary>
        public static EmoMessageBoxResult Show(string message, System.Windows.Documents.FlowDocument details, string button1, string button2, string button3, EmoMessageBoxImage image, EmoMessageBoxInput input, Window owner)
        {
            string text = details == null ? string.Empty : new System.Windows.Documents.TextRange(details.ContentStart, details.ContentEnd).Text;
            return Show(message, text, button1, button2, button3, null, image, input, owner);
        }

        /// <summary>
        /// Shows a message with its details and a footer (more details) over an owner window.
        /// </summary>
        public static void Show(string message, string details, string footer, string caption, EmoMessageBoxImage image, Window owner)
        {
            Show(message, string.IsNullOrEmpty(footer) ? details : details + Environment.NewLine + footer, caption, image);
        }

        /// <summary>
        /// Shows a message with its details given as a document (shown as its text).
        /// </summary>
        public static void Show(string message, System.Windows.Documents.FlowDocument details, string caption, EmoMessageBoxImage image)
        {
            Show(message, details == null ? string.Empty : new System.Windows.Documents.TextRange(details.ContentStart, details.ContentEnd).Text, caption, image);
        }

        /// <summary>
        /// Shows a message that closes by itself after the timeout (here: acknowledged by the user, as the plain box
        /// cannot close itself).
        /// </summary>
        public static void Show(string message, string details, string caption, EmoMessageBoxImage image, TimeSpan timeout)
        {
            Show(message, details, caption, image);
        }

        /// <summary>
        /// Asks with a primary and a secondary button; the primary one answers EmoMessageBoxInput.Primary (OK when the
        /// input asked for is None, the second button or closing the box then answering None).
        /// </summary>
        public static EmoMessageBoxResult Show(string message, string details, string primary, string secondary, EmoMessageBoxImage image, EmoMessageBoxInput input)
        {
            EmoMessageBoxResult result = Show(message, details, primary, secondary, null, null, image, input);
            if (input == EmoMessageBoxInput.Yes)
            {
                // A yes/no question: the first button answers Yes, the second No.
                return new EmoMessageBoxResult(result.Input == EmoMessageBoxInput.Button1 ? EmoMessageBoxInput.Yes : EmoMessageBoxInput.No, result.IsOptionalChecked);
            }
            if (input == EmoMessageBoxInput.None)
            {
                return new EmoMessageBoxResult(result.Input == EmoMessageBoxInput.Button1 ? EmoMessageBoxInput.OK : EmoMessageBoxInput.None, result.IsOptionalChecked);
            }
            return result.Input == EmoMessageBoxInput.Button1 ? new EmoMessageBoxResult(EmoMessageBoxInput.Primary, result.IsOptionalChecked) : result;
        }

        /// <summary>
        /// Asks a yes/no/cancel question: the three buttons answer EmoMessageBoxInput.Yes, No and Cancel.
        /// </summary>
        public static EmoMessageBoxResult Show(string message, string details, string yes, string no, string cancel, EmoMessageBoxImage image, EmoMessageBoxInput input)
        {
            EmoMessageBoxResult result = Show(message, details, yes, no, cancel, null, image, input);
            EmoMessageBoxInput answer = result.Input == EmoMessageBoxInput.Button1 ? EmoMessageBoxInput.Yes
                : result.Input == EmoMessageBoxInput.Button2 ? EmoMessageBoxInput.No : EmoMessageBoxInput.Cancel;
            return new EmoMessageBoxResult(answer, result.IsOptionalChecked);
        }

        /// <summary>
        /// Asks with two buttons, the second one (the way out, such as Cancel) answering EmoMessageBoxInput.FirstButton
        /// and the first one EmoMessageBoxInput.SecondButton.
        /// </summary>
        public static EmoMessageBoxResult Show(string message, string details, string button1, string button2, EmoMessageBoxImage image)
        {
            return Show(message, details, button1, button2, null, image);
        }

        /// <summary>
        /// Asks with three buttons: the second one (the way out) answers EmoMessageBoxInput.FirstButton, the first one
        /// EmoMessageBoxInput.SecondButton and the third one EmoMessageBoxInput.Button3.
        /// </summary>
        public static EmoMessageBoxResult Show(string message, string details, string button1, string button2, string button3, EmoMessageBoxImage image)
        {
            EmoMessageBoxResult result = Show(message, details, button1, button2, button3, null, image, EmoMessageBoxInput.None);
            EmoMessageBoxInput input = result.Input == EmoMessageBoxInput.Button1 ? EmoMessageBoxInput.SecondButton
                : result.Input == EmoMessageBoxInput.Button2 ? EmoMessageBoxInput.FirstButton : result.Input;
            return new EmoMessageBoxResult(input, result.IsOptionalChecked);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static EmoMessageBoxResult? AskInApplication(string message, string details, string[] buttons, string optional)
        {
            if (Application.Current == null)
            {
                return null;
            }
            var window = new Window { SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = Application.Current.MainWindow, Title = message };
            var panel = new System.Windows.Controls.StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new System.Windows.Controls.TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });
            if (!string.IsNullOrEmpty(details))
            {
                panel.Children.Add(new System.Windows.Controls.TextBlock { Text = details, TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(0, 6, 0, 0) });
            }
            System.Windows.Controls.CheckBox check = null;
            if (!string.IsNullOrEmpty(optional))
            {
                check = new System.Windows.Controls.CheckBox { Content = optional, Margin = new Thickness(0, 6, 0, 0) };
                panel.Children.Add(check);
            }
            var row = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            EmoMessageBoxInput answer = EmoMessageBoxInput.Cancel;
            EmoMessageBoxInput[] inputs = { EmoMessageBoxInput.Button1, EmoMessageBoxInput.Button2, EmoMessageBoxInput.Button3 };
            for (int i = 0; i < buttons.Length; i++)
            {
                if (string.IsNullOrEmpty(buttons[i]))
                {
                    continue;
                }
                EmoMessageBoxInput input = inputs[i];
                var button = new System.Windows.Controls.Button { Content = buttons[i], MinWidth = 75, Margin = new Thickness(4, 0, 0, 0), IsDefault = i == 0 };
                button.Click += (sender, e) => { answer = input; window.Close(); };
                row.Children.Add(button);
            }
            panel.Children.Add(row);
            window.Content = panel;
            window.ShowDialog();
            return new EmoMessageBoxResult(answer, check != null && check.IsChecked == true);
        }
    }
}
