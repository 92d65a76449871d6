namespace Lantedor.Synergis.Windows.Data.Remoting
{
  #region Using Directives

  using System;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;


  #endregion

  /// <summary>
  /// Provides methods to convert values that are remote stored by the web service
  /// into user readable values. Used when the user wants to record the settings
  /// for a data-driven control.
  /// </summary>
  public interface IRemoteValueConverter
  {
    #region Public Methods and Operators

    /// <summary>
    /// Converts the specified value for display.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The converted value.</returns>
    byte[] Convert(Object value);

    /// <summary>
    /// Converts the specified display value back to a value that
    /// can be sent to the web service.
    /// </summary>
    /// <param name="data">The value to convert.</param>
    /// <returns>The converted value.</returns>
    Object ConvertBack(byte[] data);

    void Initialize(IWorkspace workspace);

    #endregion
  }
}
