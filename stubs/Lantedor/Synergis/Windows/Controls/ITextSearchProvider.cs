// Stand-in for the framework's WPF controls (the framework assembly is not here): finds the index of the first item
// whose text starts with what the user typed.
namespace Lantedor.Synergis.Windows.Controls
{
    public interface ITextSearchProvider
    {
        /// <summary>
        /// The index of the first item found, -1 when none.
        /// </summary>
        int PerformTextSearch(string search);
    }
}
