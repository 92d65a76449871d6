using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Utils;


namespace Lantedor.Epsilon.Common.Interfaces.Tasks
{
  /// <summary>
  /// Encapsulates the description of a task including privileges, licensing and other task specific data.
  /// </summary>
  /// <remarks>
  /// This class is used to instantiate tasks and retrieve task privilege and licensing information.
  /// </remarks>
  public class TaskDescriptor : TaskDescriptorBase, ITaskDescriptor
  {
    #region Public Properties

    /// <summary>
    /// Gets a value indicating whether the task is backward compatible. A value
    /// of true indicates that the task has no configuration or that its
    /// configuration does not mark it as backward incompatible.
    /// </summary>
    /// <value>True if this instance is backward compatible, false otherwise.</value>
    public bool BackwardCompatible
    {
      get { return TaskConfigurationAttribute == null || TaskConfigurationAttribute.BackwardIncompatible == false; }
    }

    /// <summary>
    /// Gets the hierarchy of the task.
    /// </summary>
    /// <value>The hierarchy.</value>
    public string Hierarchy { get; protected set; }

    /// <summary>
    /// The ImageId of the Icon associated to the task.
    /// </summary>
    public Enum IconId { get; protected set; }

    /// <summary>
    /// Gets a value indicating whether this task is remotable.
    /// A value of true indicates that this task can be created and worked on a slave workspace.
    /// A value of false indicates that this task type can only be created on its master worksapce (e.g. MaintenanceTaskBase).
    /// </summary>
    /// <value>True if this instance is remotable, false otherwise.</value>
    public bool IsRemotable { get; protected set; }

    /// <summary>
    /// Gets a value indicating whether the task is visible to the user.
    /// A value of true indicates that the task appears in the navigation or home pages according to its licensing and privileges.
    /// A value of false indicates that the task is hidden and cannot be instantiated by a user (though it can be created by Lantedor.Synergis.Components programmatically).
    /// </summary>
    /// <value>True if this instance is visible, false otherwise.</value>
    public override bool IsVisible
    {
      get { return TaskConfigurationAttribute == null || (TaskConfigurationAttribute.IsVisible); }
    }

    /// <summary>
    /// Gets a value indicating whether only one instance of the task can be started at a time.
    /// </summary>
    /// <value><c>true</c> if this instance is unique; otherwise, <c>false</c>.</value>
    public bool IsUnique
    {
      get { return TaskConfigurationAttribute != null && TaskConfigurationAttribute.IsUnique; }
    }

    /// <summary>
    /// Gets the supported applications.
    /// </summary>
    /// <value>The supported applications.</value>
    public IList<ApplicationType> SupportedApplications
    {
      get
      {
        if (TaskConfigurationAttribute != null)
        {
          return TaskConfigurationAttribute.SupportedApplications;
        }
        
        var taskConfigurationAttribute = new TaskConfigurationAttribute();
        return taskConfigurationAttribute.SupportedApplications;
      }
    }

    /// <summary>
    /// Gets the supported entity names that are handled by this task descriptor.
    /// </summary>
    /// <value>List of entity names.</value>
    public IList<string> SupportedEntityNames { get; protected set; }

    /// <summary>
    /// Gets the supported role names that are handled by this task descriptor.
    /// </summary>
    /// <value>List of roles names.</value>
    public IList<string> SupportedRoleNames { get; protected set; }

    /// <summary>
    /// Gets a value indicating whether this task requires the instanciation of the task proxy.
    /// A value of true indicates that the proxy of the task is going to be created.
    /// A value of false indicates that this task can live without a proxy (Examples ADPartitioningTask, ADMaintenanceTask).
    /// </summary>
    /// <value>True if this instance requires proxy, false otherwise.</value>
    public bool RequireProxy
    {
      get { return TaskConfigurationAttribute == null || TaskConfigurationAttribute.RequireProxy; }
    }

    /// <summary>
    /// Gets a list of privileges that apply to this task. When the
    /// corresponding privilege items are disabled for the current user,
    /// the task cannot be opened/visible in the home page or galaxy options.
    /// Licensing is not taken into account here.
    /// </summary>
    public IList<PrivilegeSecurityAttribute> SecurityAttributes { get; protected set; }

    /// <summary>
    /// Gets a list of feature-related values that are associated
    /// with this task. A task with feature flags cannot be started
    /// if it's not in the allowed list of features.
    /// </summary>
    public IList<FeatureAvailabilityAttribute> FeatureAttributes { get; protected set; }

    /// <summary>
    /// Gets a list of custom security attributes that apply to this task. When the
    /// corresponding privilege items are disabled for the current user,
    /// the task cannot be opened/visible in the home page or galaxy options.
    /// Licensing is not taken into account here.
    /// </summary>
    public IList<CustomSecurityAttribute> CustomSecurityAttributes { get; protected set; }

    /// <summary>
    /// Gets the object that override the PrivilegeSecurityAttribute.IsReservedToAdmin property.
    /// </summary>
    public AccessReservedToAdminAttribute AccessReservedToAdminAttribute { get; protected set; }

    /// <summary>
    /// Gets the object that describes the task.
    /// </summary>
    public TaskConfigurationAttribute TaskConfigurationAttribute { get; protected set; }

    /// <summary>
    /// Gets the config page that defines to which entity the task is associated to
    /// </summary>
    public ConfigurationPageAttribute ConfigurationPageAttribute { get; protected set; }

    /// <summary>
    /// Gets the technology of the task.
    /// </summary>
    public TechnologyType Technology { get; protected set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="TaskDescriptor"/> class.
    /// </summary>
    /// <param name="taskType">Type of the task.</param>
    public TaskDescriptor(Type taskType)
      : base(taskType)
    {
    }

    /// <summary>
    /// Initializes properties based on attribute values.
    /// </summary>
    public override void Initialize()
    {
      base.Initialize();

      ExtractConfigurationPageAttribute();
      ExtractTaskAttribute();
      ExtractTaskSecurityAttributes();
      ExtractTaskFeatureAttributes();
      ExtractTaskCustomSecurityAttributes();
      ExtractAccessReservedToAdminAttribute();
      ExtractTaskConfigurationAttribute();
      ExtractSubTaskAttribute();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents this instance.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
    public override string ToString()
    {
      Type value = this.GetType();
      return $"{value.Name}: {Type.Name} ({Identifier})";
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Extract the configuration page atttribute.
    /// </summary>
    protected virtual void ExtractConfigurationPageAttribute()
    {
      var attributes = (ConfigurationPageAttribute[])Type.GetCustomAttributes(typeof(ConfigurationPageAttribute), true);
      if (attributes.Length > 0)
      {
        var attribute = attributes[0];
        SupportedEntityNames = attribute.SupportedEntityTypes.Select(type => TLanguage.GetString(GlobalTypes.GetEntityDefinition(type).NameResourceID)).ToList();

        SupportedRoleNames = new List<string>();
        foreach (ExternalSystemType systemType in attribute.SupportedRoleTypes)
        {
          ExternalSystemTypeDefinition def = GlobalTypes.GetExternalSystemDefinition(systemType);
          if (def != null)
          {
            if (def.TrademarkResource)
            {
              SupportedRoleNames.Add(Lantedor.Sentinel.Resources.TTrademark.GetString(def.NameResourceID));
            }
            else
            {
              SupportedRoleNames.Add(TLanguage.GetString(def.NameResourceID));
            }
          }
        }
      }
    }

    /// <summary>
    /// Extracts the task attribute.
    /// </summary>
    protected override void ExtractTaskAttribute()
    {
      var attributes = (TaskAttribute[])Type.GetCustomAttributes(typeof(TaskAttribute), false);
      if (attributes.Length > 0)
      {
        var attribute = attributes[0];
        
        Identifier = attribute.Guid;
        Category = attribute.Category;
        Order = attribute.Order;
        IsRemotable = attribute.IsRemotable;

        Name = TLanguage.GetString(attribute.TitleId);
        Description = TLanguage.GetString(attribute.DescriptionId);
        Icon = ImageProvider.GetImageSource(attribute.IconId);
        IconId = attribute.IconId;
        Thumbnail = ImageProvider.GetImageSource(attribute.ThumbnailId);
        Technology = attribute.Technology;
        Hierarchy = attribute.Hierarchy;
      }
    }

    /// <summary>
    /// Extracts the access reserved to admin attribute.
    /// </summary>
    protected virtual void ExtractAccessReservedToAdminAttribute()
    {
      var attributes = (AccessReservedToAdminAttribute[])Type.GetCustomAttributes(typeof(AccessReservedToAdminAttribute), true);
      if (attributes.Length > 0)
      {
        AccessReservedToAdminAttribute = attributes[0];
      }
    }

    /// <summary>
    /// Extracts the task configuration attribute.
    /// </summary>
    protected virtual void ExtractTaskConfigurationAttribute()
    {
      var attributes = (TaskConfigurationAttribute[])Type.GetCustomAttributes(typeof(TaskConfigurationAttribute), true);
      if (attributes.Length > 0)
      {
        TaskConfigurationAttribute = attributes[0];
      }
    }

    /// <summary>
    /// Extracts the configuration page attribute that associates this task to its entities.
    /// </summary>
    protected virtual void ExtractSubTaskAttribute()
    {
      var attributes = (ConfigurationPageAttribute[])Type.GetCustomAttributes(typeof(ConfigurationPageAttribute), true);
      if (attributes.Length > 0)
      {
        ConfigurationPageAttribute = attributes[0];
      }
    }

    /// <summary>
    /// Extracts the task security attributes.
    /// </summary>
    protected virtual void ExtractTaskSecurityAttributes()
    {
      var attributes = Type.GetCustomAttributes(typeof(PrivilegeSecurityAttribute), false) as PrivilegeSecurityAttribute[];
      if (attributes != null && attributes.Length != 0)
      {
        SecurityAttributes = new List<PrivilegeSecurityAttribute>(attributes);
      }
    }

    /// <summary>
    /// Extracts the task features attributes.
    /// </summary>
    protected virtual void ExtractTaskFeatureAttributes()
    {
      var attributes = Type.GetCustomAttributes(typeof(FeatureAvailabilityAttribute), false) as FeatureAvailabilityAttribute[];
      if (attributes != null && attributes.Length != 0)
      {
        FeatureAttributes = new List<FeatureAvailabilityAttribute>(attributes);
      }
    }

    /// <summary>
    /// Extracts the task's custom security attributes.
    /// </summary>
    protected virtual void ExtractTaskCustomSecurityAttributes()
    {
      var attributes = Type.GetCustomAttributes(typeof(CustomSecurityAttribute), false) as CustomSecurityAttribute[];
      if (attributes != null && attributes.Length != 0)
      {
        CustomSecurityAttributes = new List<CustomSecurityAttribute>(attributes);
      }
    } 
    #endregion
  }
}
