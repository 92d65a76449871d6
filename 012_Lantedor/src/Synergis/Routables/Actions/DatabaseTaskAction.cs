namespace Lantedor.Synergis.Routables.Actions
{
  #region Using Directives

  using Lantedor.Sentinel.Common.Enumerations;
  using Lantedor.Sentinel.Common.Enumerations.Images;
  using Lantedor.Synergis.Common.Enumerations;
  using Lantedor.Utils;

  #endregion

  /// <summary>
  /// Status of a Database Task.
  /// </summary>
  public enum DatabaseTaskStatus
  {
    /// <summary>
    /// Database action not yet started.
    /// </summary>
    [EnumerationAttribute(ResourceId = 3692)] //"Not started"
    NotStarted,

    /// <summary>
    /// Database action is currently in progress.
    /// </summary>
    [EnumerationAttribute(ResourceId = 1642)] //"In progress"
    InProgress,

    /// <summary>
    /// Database action has successfuly completed.
    /// </summary>
    [EnumerationAttribute(ResourceId = 1301)] //"Completed success"
    CompletedSuccess,

    /// <summary>
    /// Database action has completed, but failed.
    /// </summary>
    [EnumerationAttribute(ResourceId = 1302)] //"Completed failed"
    CompletedFailed
  }

  /// <summary>
  /// Specifies the type of database task action being executed.
  /// </summary>
  public enum TaskType
  {
    /// <summary>
    /// Task type isn't defined.
    /// </summary>
    Unknown,

    /// <summary>
    /// Database Operation.
    /// </summary>
    [EnumerationAttribute(SmallImage = SmallImage.DatabaseOperation)]
    Database,
  }
}
