using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Synergis.Windows.Data
{
  /// <summary>
  /// Describes a wizard page that can be added to the ICS wizard. This interface should be implemented by plug-ins.
  /// </summary>
  public interface IInitialConfigurationWizardPage : IWizardPage, IDisposable
  {
    /// <summary>
    /// Gets a value indicating whether this instance is available.
    /// </summary>
    /// <value><c>true</c> if this instance is available; otherwise, <c>false</c>.</value>
    bool IsAvailable { get; }
    
    /// <summary>
    /// Gets the priority. Used to sort the list of page before displaying.
    /// </summary>
    /// <value>The priority.</value>
    int Priority { get; }
  }
}
