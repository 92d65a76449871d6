// Stand-in for the WPF toolkit (the framework assembly is not here): a text box that shows an information text while it is empty.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Lantedor.Windows.Controls
{
    public class InfoTextBox : TextBox
    {
        public static readonly DependencyProperty InfoTextProperty = DependencyProperty.Register("InfoText", typeof(string), typeof(InfoTextBox), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the text shown, greyed, while the box is empty.
        /// </summary>
        public string InfoText
        {
            get { return (string)GetValue(InfoTextProperty); }
            set { SetValue(InfoTextProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(InfoText))
            {
                var text = new FormattedText(InfoText, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection, new Typeface(FontFamily, FontStyles.Italic, FontWeight, FontStretch), FontSize, SystemColors.GrayTextBrush, 96);
                drawingContext.DrawText(text, new Point(Padding.Left + 2, Padding.Top + 1));
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            InvalidateVisual();
        }
    }
}
