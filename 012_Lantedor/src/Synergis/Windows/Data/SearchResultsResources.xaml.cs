/*
 * Code-behind for a WPF resource dictionary declared with no entries; constructing it runs
 * InitializeComponent, which loads the compiled markup of the matching XAML file.
 */
using System.Windows;

namespace Lantedor.Synergis.Windows.Data
{
    /// <summary>
    /// Interaction logic for SearchResultsResources.xaml
    /// </summary>
    public partial class SearchResultsResources : ResourceDictionary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchResultsResources"/> class.
        /// </summary>
        public SearchResultsResources()
        {
            InitializeComponent();
        }
    }
}
