// Stand-in for the WPF toolkit's message box (not available here): the input a message box asks the user for.
namespace Lantedor.Windows.Controls
{
    public enum EmoMessageBoxInput
    {
        None,
        CheckBox,
        TextBox,
        Button1,
        Button2,
        Button3,
        Cancel,
        CheckboxOnly,
        FirstButton,
        SecondButton,
        MarginTrue,
        No,
        OK,
        Ok,
        Optional,
        Primary,
        Yes,
        All
    }
}
