// Stand-in for the SDK's enumeration (the framework assembly is not here): how a text criteria matches a text.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum StringSearchMode
    {
        Contains,
        StartsWith,
        EndsWith,
        Equals,
        Begins = StartsWith,
        Exact = Equals,
        Substring = Contains
    }
}
