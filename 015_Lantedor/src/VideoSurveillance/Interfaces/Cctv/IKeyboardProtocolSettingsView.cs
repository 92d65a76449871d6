using System;

namespace Lantedor.VideoSurveillance.Interfaces.Cctv
{
    /// <summary>
    /// Interface that must be implemented by object being passed to Settings of KeyboardProtocolRelationClass
    /// </summary>
    public interface IKeyboardProtocolSettingsView
    {
        /// <summary>
        /// Notifies when the contents of the view has been modified.
        /// </summary>
        event EventHandler<EventArgs> Modified;
    }
}
