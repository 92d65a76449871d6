// Stand-in for the UI framework's contract (the framework assembly is not here): a page of a tab control.
namespace Lantedor.Windows.Forms
{
    public interface ITabPage
    {
        /// <summary>A unique identifier of the page.</summary>
        System.Guid Identifier { get; }

        /// <summary>Whether the page is the selected one.</summary>
        bool IsActive { get; set; }

        /// <summary>Whether the page's tab is shown.</summary>
        bool IsTabVisible { get; }

        string TabText { get; }

        System.Windows.Media.ImageSource TabImage { get; }
    }
}
