using System;
using Lantedor.Workspace;

namespace Lantedor.VideoSurveillance.Interfaces.Controls
{
    /// <summary>
    /// Interface for an entity preview control
    /// </summary>
    public interface IEntityPreviewControl : IDisposable
    {
        /// <summary>
        /// Method to initialize the entity preview control
        /// </summary>
        /// <param name="workspace">Workspace</param>
        void Initialize(IWorkspace workspace);

        /// <summary>
        /// Determines if the specified entity can be previewed with the current entity preview control
        /// </summary>
        bool CanPreview(Guid entityGuid);

        /// <summary>
        /// Preview the entity with the current preview control
        /// </summary>
        void Preview(Guid entityGuid);

        /// <summary>
        /// Notify the closing of the preview control 
        /// </summary>
        event EventHandler Closed;
    }
}
