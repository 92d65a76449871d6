// Stand-in for the framework's enumeration (the framework assembly is not here): how far a connection to a directory
// went; Negotiation: the directory asked how the user signs in (a passive sign-in goes on then).
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum DirectoryConnectionStatus
    {
        None,
        Negotiation
    }
}
