// Stand-in for the client shell's plug-in page contract (the host framework is not here): what a plug-in gives a custom
// page: its view, its activation handling and its own saved state.
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Workspace.Monitors;

namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public interface ICustomPageAdapter : IDisposable
    {
        /// <summary>
        /// The task type id of the plug-in's page type.
        /// </summary>
        Guid Type { get; }

        /// <summary>
        /// The plug-in object.
        /// </summary>
        object Instance { get; }

        UIElement View { get; }

        bool CanSave();

        /// <summary>
        /// Gives the adapter the workspace and the page that hosts it.
        /// </summary>
        void Attach(IWorkspace workspace, ICustomPage page);

        byte[] Serialize();

        void Deserialize(byte[] data);

        void OnActivated(IMonitor monitor);

        void OnDeactivated(IMonitor monitor);
    }
}
