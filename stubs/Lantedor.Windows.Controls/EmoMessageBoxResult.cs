// Stand-in for the WPF toolkit (the framework assembly is not here): what the user answered to a message box: the button pressed and whether the optional box was checked.
namespace Lantedor.Windows.Controls
{
    public struct EmoMessageBoxResult
    {
        public EmoMessageBoxResult(EmoMessageBoxInput input, bool isOptionalChecked)
        {
            Input = input;
            IsOptionalChecked = isOptionalChecked;
        }

        /// <summary>
        /// The button pressed: Button1, Button2 or Button3, Cancel when the box was closed.
        /// </summary>
        public EmoMessageBoxInput Input { get; set; }

        public bool IsOptionalChecked { get; set; }
    }
}
