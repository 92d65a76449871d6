// Stand-in for the WPF toolkit's message box (not available here): the icon a message box shows.
namespace Lantedor.Windows.Controls
{
    public enum EmoMessageBoxImage
    {
        None,
        Information,
        Question,
        Warning,
        Error,
        Asterisk,
        Exclamation,
        Stop,
        Important,
        ImportantInformation,
        AssuranceWarningInformation
    }
}
