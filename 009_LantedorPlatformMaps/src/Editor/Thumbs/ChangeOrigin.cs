/*
 * Tells whether a change came from the user or the program; None is zero.
 */
namespace Lantedor.Platform.Maps.Editor.Thumbs
{
    [System.Flags]
    public enum ChangeOrigin
    {
        None,
        User,
        Program
    }
}
