namespace Lantedor.Synergis.Windows.Data.FeatureManager
{
  #region Using Directives

  using Lantedor.Synergis.Windows.Data;


  #endregion

  /// <summary>
  /// Defines the availability of a particular feature.
  /// </summary>
  public enum FeatureAvailabilityEnum
  {
    /// <summary>The feature is available.</summary>
    Available,

    /// <summary>The feature is not available (missing licensing).</summary>
    BlockLicense,

    /// <summary>The feature is not available (insufficient privileges).</summary>
    BlockPrivilege,

    /// <summary>The feature is not available (disable by the user).</summary>
    UserDisabled,
  }
}
