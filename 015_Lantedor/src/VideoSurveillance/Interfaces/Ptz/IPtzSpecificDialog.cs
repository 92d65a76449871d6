using System;

namespace Lantedor.VideoSurveillance.Interfaces.Ptz
{
    /// <summary>
    /// Interface for Ptz specific dialog
    /// </summary>
    public interface IPtzSpecificDialog
    {
        /// <summary>
        /// Occurs when a ptz specific command has arrived.
        /// </summary>
        event EventHandler<PtzSpecificCommandEventsArgs> PtzSpecificCommand;
    }
}
