// Stand-in for the UI framework's options persistence (the framework assembly is not here): the option is saved
// for the user of the directory, whichever machine he logs on from.
namespace Lantedor.Windows.Data.Options
{
    public sealed class UserPersistenceAttribute : PersistenceAttribute
    {
    }
}
