// Stand-in for the toolkit's enumeration (the toolkit is not here): the kind of text an EmoTextBox accepts.
namespace Lantedor.Windows.Controls
{
    public enum EmoDataType
    {
        String,
        Numeric,
        Alphanumeric
    }
}
