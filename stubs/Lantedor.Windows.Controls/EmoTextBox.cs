// Stand-in for the toolkit's text box (the toolkit is not here): a text box that accepts only digits when its data type
// is numeric, and no spaces when they are not allowed.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Windows.Controls
{
    public class EmoTextBox : TextBox
    {
        public static readonly DependencyProperty DataTypeProperty = DependencyProperty.Register("DataType", typeof(EmoDataType), typeof(EmoTextBox), new PropertyMetadata(EmoDataType.String));

        public static readonly DependencyProperty AllowSpacesProperty = DependencyProperty.Register("AllowSpaces", typeof(bool), typeof(EmoTextBox), new PropertyMetadata(true));

        public EmoDataType DataType
        {
            get { return (EmoDataType)GetValue(DataTypeProperty); }
            set { SetValue(DataTypeProperty, value); }
        }

        public bool AllowSpaces
        {
            get { return (bool)GetValue(AllowSpacesProperty); }
            set { SetValue(AllowSpacesProperty, value); }
        }

        /// <summary>
        /// Whether text typed in an alphanumeric box is accepted: letters and digits (and spaces, when allowed).
        /// </summary>
        protected virtual bool IsValueValidForAlphanumeric(string text)
        {
            return text.All(c => char.IsLetterOrDigit(c) || (AllowSpaces && c == ' '));
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (DataType == EmoDataType.Numeric && !e.Text.All(char.IsDigit) || !AllowSpaces && e.Text.Contains(" ")
                || DataType == EmoDataType.Alphanumeric && !IsValueValidForAlphanumeric(e.Text))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }
    }
}
