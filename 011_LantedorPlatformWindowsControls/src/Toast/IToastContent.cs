using System;

namespace Lantedor.Platform.Windows.Controls.Toast
{
    /// <summary>
    /// Event toast content.
    /// </summary>
    public interface IToastContent
    {
        /// <summary>
        /// Raised when close is clicked.
        /// </summary>
        event EventHandler Closed;
    }
}
