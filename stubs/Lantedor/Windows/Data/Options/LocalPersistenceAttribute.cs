// Stand-in for the UI framework's options persistence (the framework assembly is not here): the option is saved
// for the Windows user, on this machine.
namespace Lantedor.Windows.Data.Options
{
    public sealed class LocalPersistenceAttribute : PersistenceAttribute
    {
    }
}
