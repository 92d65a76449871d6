namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
  #region Using Directives

  using Lantedor.Synergis.Common.Enumerations;


  #endregion

  /// <summary>
  /// Defines the relation type.
  /// </summary>
  public enum RelationType
  {
    /// <summary>Hierarchical relation</summary>
    Hierarchical,

    /// <summary>Logical relation</summary>
    Logical
  }
}
