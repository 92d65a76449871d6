namespace Lantedor.Synergis.Windows.Data.Interfaces
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using Lantedor.Windows.Forms;
  using Lantedor.Synergis.Windows.Data;
  using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

  /// <summary>
  /// Defines an abstract tab page.
  /// </summary>
  public interface IConfigurationTabPage : ITabPage, ICommittableControl, IDisposable
  {
    /// <summary>
    /// Category of the page
    /// </summary>
    Guid Category
    {
      get;
      set;
    }
    /// <summary>
    /// Gets/Sets the tab page entity.
    /// </summary>
    IBOEntity  Entity { get; set; }

    /// <summary>
    /// Resets the pointers to the underlying objects of both the config page as well as all subpages.
    /// This method should be called by the ConfigurationService on all AddedEntities once the Rollback or Commit occurs.
    /// </summary>
    void ResetEntity();

    /// <summary>
    /// Gets or sets a value indicating whether this page's entity is visible or not.
    /// </summary>
    bool IsVisible { get; set; }

    /// <summary>
    /// Gets the name of the page.
    /// </summary>
    /// <value>The name of the page.</value>
    String Name { get; }

    /// <summary>
    /// Gets a value indicating whether the page displays access control.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is access control related; otherwise, <c>false</c>.
    /// </value>
    bool IsAccessControlRelated { get; }


    /// <summary>
    /// Gets the tab page priority
    /// </summary>
    int Priority { get; }

    /// <summary>
    /// Brings the tab to focus.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
    [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "0#", Justification = "If you create another type just to modify a member you erase the point of getting it by reference")]
    void BringToFocus ();

    /// <summary>
    /// Enables or disables the Page
    /// </summary>
    /// <param name="enable"></param>
    [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
    [SuppressMessage("Microsoft.Design", "CA1041:ProvideObsoleteAttributeMessage")]
    [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "0")]
    void EnablePage(bool enable);

    /// <summary>
    /// Refreshes the page.
    /// </summary>
    void RefreshPage();

    /// <summary>
    /// Initialize the page
    /// </summary>
    /// <param name="workspace"></param>
    void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace);
    void ForceReactivation();

        /// <summary>
        /// Gets a quick report on the state of the underlying entity.
        /// Should only be used for debugging.
        /// </summary>
        /// <returns></returns>
        string GetDebugSummary();
    }

    /// <summary>
    /// Defines an abstract tab page for subpage entities
    /// </summary>
    public interface ISubConfigurationTabPage : IConfigurationTabPage
    {
        /// <summary>
        /// The sub entity associated to the page
        /// </summary>
        IBOEntity SubEntity { get; set; }

        /// <summary>
        /// Determines if the sub entity is supported by this page
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        bool IsSubEntitySupported(Guid entityId);
    }
    
}
