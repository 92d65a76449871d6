using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace Lantedor.Archiver.Common.HeathMonitoring
{
    /// <summary>
    /// Resolves the entity that an agent reports about to the camera (or fusion stream) it belongs to, and tells
    /// when cameras are deleted.
    /// </summary>
    public interface ICameraGuidFinder
    {
        /// <summary>
        /// Raised with the ids of the cameras that were deleted.
        /// </summary>
        event EventHandler<Lantedor.EventArgs<IEnumerable<Guid>>> EntitiesRemoved;

        /// <summary>
        /// The camera of the entity, or Guid.Empty when the entity belongs to no camera.
        /// </summary>
        Guid GetCameraGuid(Guid entityId);

        /// <summary>
        /// The fusion stream of the entity, or Guid.Empty when the entity belongs to none.
        /// </summary>
        Guid GetFusionStreamGuid(Guid entityId);
    }
}
