// Stand-in for the SDK's custom report filter contract (the framework assembly is not here): a filter that a plug-in
// provides for a report, with its own view and its value kept as text.
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public interface ICustomFilter : IDisposable
    {
        /// <summary>
        /// The value of the filter, as text.
        /// </summary>
        string FilterData { get; set; }

        UIElement View { get; }

        bool IsMandatory { get; }

        bool IsStateValid { get; }

        /// <summary>
        /// Occurs when the user changes the filter.
        /// </summary>
        event EventHandler Modified;

        void Initialize(IWorkspace workspace);
    }
}
