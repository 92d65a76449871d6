/*
 * Declares a delegate with the standard sender and EventArgs handler signature.
 */
using System;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    public delegate void OnActionClickedDelegate(object sender, EventArgs args);
}
