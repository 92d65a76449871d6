using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CustomFieldsModel = Lantedor.Platform.Windows.Controls.CustomFields.Editor.CustomFieldsModel;
using EntityModelBase = System.Windows.DependencyObject;
using EntityType = Lantedor.Synergis.Common.Enumerations.EntityType;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using TypedFieldEventArgs = Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems.TypedFieldEventArgs;
using UIPropertyMetadata = System.Windows.UIPropertyMetadata;

namespace Lantedor.Platform.Windows.Controls.Model
{
    /// <summary>
    /// The EntityModel is the base class that must be implemented by any model managing a given
    /// entity type. It provides all necessary infrastructure to make it specific to your entity
    /// type that can be bound to a BO* instance and be loaded and saved to that instance. It also
    /// provides an IsValid property that can be overriden to validate the model given
    /// its current state
    /// </summary>
    public class EntityModel : EntityModelBase, Synergis.Common.Interfaces.Entities.Models.IEntityModel, ICloneable
    {
        #region Members

        /// <summary>
        /// Identifies the ActiveDirectoryOverride property definition
        /// </summary>
        public static readonly DependencyPropertyKey ActiveDirectoryOverrideProperty = DependencyProperty.RegisterReadOnly(nameof(ActiveDirectoryOverride), typeof(bool), typeof(EntityModel), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the CustomFields property definition
        /// </summary>
        public static readonly DependencyProperty CustomFieldsProperty = DependencyProperty.Register(nameof(CustomFields), typeof(CustomFieldsModel), typeof(EntityModel), new PropertyMetadata(OnPropertyCustomFieldsChanged));

        /// <summary>
        /// Identifies the Description property definition
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(string), typeof(EntityModel), new PropertyMetadata(string.Empty, OnEntityPropertyChanged));

        /// <summary>
        /// Identifies the EntityType property definition
        /// </summary>
        public static readonly DependencyProperty EntityTypeProperty = DependencyProperty.Register(nameof(EntityType), typeof(EntityType), typeof(EntityModel), new PropertyMetadata(EntityType.Null));

        /// <summary>
        /// Identifies the IsActiveDirectory property definition
        /// </summary>
        public static readonly DependencyPropertyKey IsActiveDirectoryProperty = DependencyProperty.RegisterReadOnly(nameof(IsActiveDirectory), typeof(bool), typeof(EntityModel), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the IsFederated Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsFederatedProperty = DependencyProperty.Register(nameof(IsFederated), typeof(bool), typeof(EntityModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Identifies the IsImportedFromExternalSystem property definition
        /// </summary>
        public static readonly DependencyPropertyKey IsImportedFromExternalSystemProperty = DependencyProperty.RegisterReadOnly(nameof(IsImportedFromExternalSystem), typeof(bool), typeof(EntityModel), new PropertyMetadata(false));


        /// <summary>
        /// Identifies the Name property definition
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(nameof(Name), typeof(string), typeof(EntityModel), new PropertyMetadata(string.Empty, OnEntityPropertyChanged));

        /// <summary>
        /// Identifies the Partitions property definition
        /// </summary>
        public static readonly DependencyProperty PartitionsProperty = DependencyProperty.Register(nameof(Partitions), typeof(ObservableCollection<Guid>), typeof(EntityModel), new PropertyMetadata(null, OnEntityPropertyChanged));

        /// <summary>
        /// Identifies the Running property definition
        /// </summary>
        public static readonly DependencyPropertyKey RunningProperty = DependencyProperty.RegisterReadOnly(nameof(Running), typeof(bool), typeof(EntityModel), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the SharedOverride dependency property
        /// </summary>
        public static readonly DependencyPropertyKey SharedOverrideProperty = DependencyProperty.RegisterReadOnly(nameof(SharedOverride), typeof(bool), typeof(EntityModel), new PropertyMetadata(false));

        /// <summary>
        ///  Identifies the Shared dependency property
        /// </summary>
        public static readonly DependencyPropertyKey SharedProperty = DependencyProperty.RegisterReadOnly(nameof(Shared), typeof(bool), typeof(EntityModel), new PropertyMetadata(false));

        bool m_isCustomfieldsDirty;
        bool m_isDirty;

        /// <summary>
        /// Should we keep pictures in their raw format
        /// </summary>
        public static readonly bool KeepRawImage;

        /// <summary>
        /// Controls if new picture should be saved as jpeg image (with Fix) or raw image
        /// </summary>
        public static readonly bool SavePictureAsJpeg;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the list of custom fields that belong to the entity
        /// </summary>
        public CustomFieldsModel CustomFields
        {
            get => (CustomFieldsModel)GetValue(CustomFieldsProperty);
            set => SetValue(CustomFieldsProperty, value);
        }
        

        /// <summary>
        /// Gets or sets the entity model description
        /// </summary>
        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        /// <summary>
        /// Gets or sets the entity guid
        /// </summary>
        public Guid Entity{get;set;}

        /// <summary>
        /// Gets or sets the entity type
        /// </summary>
        public EntityType EntityType
        {
            get => (EntityType)GetValue(EntityTypeProperty);
            set => SetValue(EntityTypeProperty, value);
        }

        /// <summary>
        /// Gets the Entity Type Name
        /// </summary>
        public string EntityTypeName =>
            this.EntityType != EntityType.Null
                ? Sentinel.Resources.TLanguage.GetString(Sentinel.Common.Config.Define.GlobalTypes.GetEntityDefinition(this.EntityType).NameResourceID).ToLower()
                : string.Empty;

        /// <summary>
        /// Gets or sets the validation error message
        /// </summary>
        public virtual string ErrorMessage
        {
            get
            {
                string errorString = string.Empty;

                if (IsValid == false && Proxy != null && Proxy.EntityManager.CurrentUser != null)
                {
                    string entityTypeName = EntityTypeName;

                    if (Proxy.EntityManager.CurrentUser.IsAdministrator == false && Partitions.Count <= 0)
                        errorString = string.Format(Sentinel.Resources.TLanguage.GetString(4816), entityTypeName);
                    else if (string.IsNullOrEmpty(Name))
                        errorString = string.Format(Sentinel.Resources.TLanguage.GetString(4817), entityTypeName);
                    else if (CustomFields == null || CustomFields.IsValid() == false)
                        errorString = Sentinel.Resources.TLanguage.GetString(7432);
                    else
                        errorString = string.Format(Sentinel.Resources.TLanguage.GetString(4805), entityTypeName);
                }
                return errorString;
            }
        }

        /// <summary>
        /// Gets or sets if the custom fields have been modified since they were loaded
        /// </summary>
        public virtual bool IsCustomFieldDirty
        {
            get => m_isCustomfieldsDirty;
            set
            {
                if (value != m_isCustomfieldsDirty)
                {
                    if (IsInitialized || !value)
                    {
                        IsDirty |= m_isCustomfieldsDirty = value;
                    }
                }
            }

        }

        /// <summary>
        /// Gets or sets if entity has been modified since it was loaded
        /// </summary>
        public virtual bool IsDirty
        {
            get => m_isDirty;
            set
            {
                if (value != m_isDirty)
                {
                    if (IsInitialized || !value)
                    {
                        m_isDirty = value;
                        IsDirtyChanged?.Invoke(this, new EventArgs<bool>(IsDirty));
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets if the entity is federated
        /// </summary>
        public bool IsFederated
        {
            get => (bool)GetValue(IsFederatedProperty);
            set => SetValue(IsFederatedProperty, value);
        }
        

        /// <summary>
        /// Gets or sets whether the entity has been imported from an external system
        /// </summary>
        public bool IsImportedFromExternalSystem
        {
            get => (bool)GetValue(IsImportedFromExternalSystemProperty.DependencyProperty);
            private set => SetValue(IsImportedFromExternalSystemProperty, value);
        }

        /// <summary>
        /// Gets if the model is a new one (not associated to any database entity)
        /// </summary>
        public bool IsNew => Entity == Guid.Empty;

        /// <summary>
        /// Gets or sets if the entity is a valid entity (complete mandatory fields)
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                if (Proxy == null || Proxy.EntityManager.CurrentUser == null)
                {
                    return false;
                }

                bool isNameValid = !String.IsNullOrEmpty(Name);
                bool isPartitionValid = Proxy.EntityManager.CurrentUser.IsAdministrator || Partitions.Count > 0;
                bool isCustomFieldsValid = CustomFields != null  && CustomFields.IsValid();

                return isNameValid && isPartitionValid && isCustomFieldsValid;
            }
        }

        /// <summary>
        /// Gets or sets the entity model name
        /// </summary>
        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        /// <summary>
        /// Gets or sets the entity partitions list
        /// </summary>
        public ObservableCollection<Guid> Partitions
        {
            get => (ObservableCollection<Guid>)GetValue(PartitionsProperty);
            set => SetValue(PartitionsProperty, value);
        }

        /// <summary>
        /// Gets if the entity is running
        /// </summary>
        public bool Running
        {
            get => (bool)GetValue(RunningProperty.DependencyProperty);
            private set => SetValue(RunningProperty, value);
        }

        /// <summary>
        /// Gets whether the entity is shared
        /// </summary>
        public bool Shared
        {
            get => (bool)GetValue(SharedProperty.DependencyProperty);
            private set => SetValue(SharedProperty, value);
        }

        /// <summary>
        /// Gets whether the entity's shared mode is overriden
        /// </summary>
        public bool SharedOverride
        {
            get => (bool)GetValue(SharedOverrideProperty.DependencyProperty);
            private set => SetValue(SharedOverrideProperty, value);
        }

        /// <summary>
        /// Gets whether the entity's Active Directory synchronization is overriden
        /// </summary>
        public bool ActiveDirectoryOverride
        {
            get => (bool)GetValue(ActiveDirectoryOverrideProperty.DependencyProperty);
            private set => SetValue(ActiveDirectoryOverrideProperty, value);
        }

        /// <summary>
        /// Gets whether the entity is synchronized from an Active Directory
        /// </summary>
        public bool IsActiveDirectory
        {
            get => (bool)GetValue(IsActiveDirectoryProperty.DependencyProperty);
            private set => SetValue(IsActiveDirectoryProperty, value);
        }

        /// <summary>
        /// Gets the proxy used to communicate with the server
        /// </summary>
        protected Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Gets the workspace that created the model
        /// </summary>
        protected IWorkspace Workspace { get; private set; }

        bool IsInitialized { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Triggered when the model gets into dirty state
        /// </summary>
        public event EventHandler<EventArgs<bool>> IsDirtyChanged;

        /// <summary>
        /// Triggered when the model is modified
        /// </summary>
        public event EventHandler Modified;

        #endregion

        /// <summary>
        /// Template member ; to be overriden to hold the entity new guid
        /// </summary>
        protected Guid m_newGuid = Guid.Empty;

        /// <summary>
        /// Reads the picture settings from the current application configuration
        /// </summary>
        static EntityModel()
        {
            var configuration = Synergis.Configuration.ApplicationSettings.ApplicationConfigurationBase.GetCurrentConfiguration()
                as Synergis.Configuration.ApplicationSettings.UiApplicationConfigurationBase;

            if (configuration != null && configuration.Presentation != null)
            {
                KeepRawImage = configuration.Presentation.KeepRawImage;
                SavePictureAsJpeg = configuration.Presentation.SaveCardholderPictureAsJpeg;
            }
        }

        /// <summary>
        /// Creates a new instance of EntityModel
        /// </summary>
        /// <param name="workspace"> The workspace to be associated to the entity. Mandatory .
        /// </param>
        public EntityModel(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, nameof(workspace));
            this.Workspace = workspace;
            Proxy = workspace.Proxy;
            Partitions = new ObservableCollection<Guid>();
            Partitions.CollectionChanged += OnPartitionsCollectionChanged;
        }

        /// <summary>
        /// Creates a new instance of EntityModel
        /// </summary>
        public EntityModel()
        {
            Workspace = null;
            Proxy = null;
            Partitions = new ObservableCollection<Guid>();
            Partitions.CollectionChanged += OnPartitionsCollectionChanged;
        }

        /// <summary>
        /// Called when an entity property changes; marks the model as modified
        /// </summary>
        protected static void OnEntityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var model = d as EntityModel;
            model?.ValueChanged();
        }

        /// <summary>
        /// Raised when dependency property changes on self. This method is invoked before any other
        /// listener is notified.
        /// </summary>
        private static void OnPropertyCustomFieldsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is EntityModel entityModel)
            {
                entityModel.OnCustomFieldsChanged(e.OldValue as CustomFieldsModel, e.NewValue as CustomFieldsModel);
            }
        }

        /// <summary>
        /// Called when a custom field value changes.
        /// </summary>
        private void OnCustomFieldItemValueChanged(object sender, TypedFieldEventArgs e)
        {
            IsCustomFieldDirty = true;

            Modified?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Called when custom fields changes.
        /// </summary>
        /// <param name="oldValue"> The old custom fields. </param>
        /// <param name="newValue"> The new custom fields. </param>
        private void OnCustomFieldsChanged(CustomFieldsModel oldValue, CustomFieldsModel newValue)
        {
            if (oldValue != null)
            {
                UnsubscribeCustomFields(oldValue);
            }
            if (newValue != null)
            {
                SubscribeCustomFields(newValue);
            }
        }

        /// <summary>
        /// Raised when elements are added to, or removed from a collection.
        /// </summary>
        private void OnPartitionsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ValueChanged();
        }

        /// <summary>
        /// Template function to initialize a model related to a given instance
        /// </summary>
        /// <param name="entity"> Guid of the entity to bind the model to </param>
        public void Initialize(Guid entity)
        {
            BeginInitialize();
            DoLoadEntity(entity);
            EndInitialize();
        }

        /// <summary>
        /// Copies all properties from the source model into this
        /// </summary>
        /// <param name="source"> Source model to copy from </param>
        public virtual void CopyFrom(EntityModel source)
        {
            if (source != null)
            {
                CustomFields = source.CustomFields;
                Description = source.Description;
                EntityType = source.EntityType;
                IsFederated = source.IsFederated;
                IsImportedFromExternalSystem = source.IsImportedFromExternalSystem;
                Name = source.Name;
                Running = source.Running;
                SharedOverride = source.SharedOverride;
                Shared = source.Shared;
                Workspace = source.Workspace;
                Proxy = source.Proxy;

                if (Partitions != null)
                {
                    Partitions.CollectionChanged -= OnPartitionsCollectionChanged;
                }

                Partitions = new ObservableCollection<Guid>(source.Partitions);
                Partitions.CollectionChanged += OnPartitionsCollectionChanged;
            }
        }

        /// <summary>
        /// Clones this instance. Manifests the IClonable contract.
        /// </summary>
        /// <returns> A copy of this instance </returns>
        public EntityModel Clone()
        {
            EntityModel model = CreateInstanceCore();

            if (model != null)
            {
                // Now copy this instance to the clone
                CloneCore(model);
            }
            return model;
        }

        /// <summary>
        /// Clones this instance. Manifests the IClonable contract.
        /// </summary>
        /// <returns> A copy of this instance </returns>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// When overridden in a derived class, copies the state of an instance to another.
        /// </summary>
        /// <param name="clone"> The clone. </param>
        protected virtual void CloneCore(EntityModel clone)
        {
            if (clone != null)
            {
                clone.CustomFields = CustomFields;
                clone.Description = Description;
                clone.EntityType = EntityType;
                clone.IsFederated = IsFederated;
                clone.IsImportedFromExternalSystem = IsImportedFromExternalSystem;
                clone.Name = Name;
                clone.Partitions = Partitions != null ? new ObservableCollection<Guid>(Partitions) : null;
                if (clone.Partitions != null)
                {
                    clone.Partitions.CollectionChanged += clone.OnPartitionsCollectionChanged;
                }
                clone.Running = Running;
                clone.SharedOverride = SharedOverride;
                clone.Shared = Shared;
                clone.Workspace = Workspace;
                clone.Proxy = Proxy;
            }
        }

        /// <summary>
        /// When overridden in a derived class, creates a new instance of the derived class where
        /// this instance will be cloned.
        /// </summary>
        protected virtual EntityModel CreateInstanceCore()
        {
            Type type = GetType();
            EntityModel newModel = null;

            try
            {
                newModel = Activator.CreateInstance(type, true) as EntityModel;
            }
            catch
            {
                // No exception can be raised out of clone - So for now, we only try to copy the
                // object if something is possible. If this is not possible, CreateInstanceCore
                // should be overridden by the derived class
            }
            return newModel;
        }

        /// <summary>
        /// Reload the model based on the current entity
        /// </summary>
        public void ReloadEntity()
        {
            IsDirty = false;
            BeginInitialize();
            DoLoadEntity(Entity);
            EndInitialize();
        }

        /// <summary>
        /// Sets the shared override mode of the entity
        /// </summary>
        public void SetSharedOverride(bool sharedOverride)
        {
            var deviceEntity = Proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>(Entity);
            if (deviceEntity != null)
            {
                deviceEntity.SetSharedOverrideMode(sharedOverride);
            }
        }

        /// <summary>
        /// Synchronizes the entity from its host
        /// </summary>
        public void SynchronizeFromHost()
        {
            var deviceEntity = Proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>(Entity);
            if (deviceEntity != null)
            {
                deviceEntity.SynchronizeFromHost();
            }
        }

        /// <summary>
        /// Sets the guid of the entity to the new guid when not already set
        /// </summary>
        public void SetGuid()
        {
            // Set guid if not set...
            if (Entity == Guid.Empty)
            {
                Entity = m_newGuid;
            }
        }

        /// <summary>
        /// Called to indicate the start of initialize (reset of the IsModified state after loading)
        /// </summary>
        protected void BeginInitialize()
        {
            IsInitialized = false;
        }

        /// <summary>
        /// Loads an existing entity into the model
        /// </summary>
        /// <param name="entity"> Guid of the entity to load from </param>
        protected virtual void DoLoadEntity(Guid entity)
        {   
            if (!Proxy.Login.IsLoggedOn)
            {
                return;
            }

            IsDirty = false;
            IsCustomFieldDirty = false;

            Entity = entity;
            Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity boEntity =
                Proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>(entity);

            if (boEntity != null)
            {
                Name = boEntity.Name;
                Description = boEntity.Description;
                EntityType = boEntity.Type;

                IsImportedFromExternalSystem = boEntity.IsImportedFromExternalSystem && boEntity.Owners.MasterRoleType != Synergis.Common.Enumerations.ExternalSystemType.LPR;
                IsFederated = IsImportedFromExternalSystem && boEntity.Owners.MasterRoleType == Synergis.Common.Enumerations.ExternalSystemType.Federation;

                Running = boEntity.Running;
                Shared = boEntity.Shared;
                SharedOverride = boEntity.SharedOverride;

                if (Partitions != null)
                {
                    Partitions.CollectionChanged -= OnPartitionsCollectionChanged;
                }

                Partitions = new ObservableCollection<Guid>(boEntity.Partitions);
            }

            if (Partitions != null)
            {
                Partitions.CollectionChanged -= OnPartitionsCollectionChanged;
                Partitions.CollectionChanged += OnPartitionsCollectionChanged;
            }

            CustomFields = new CustomFieldsModel(Workspace,
                boEntity?.EntityGuid ?? Guid.Empty, boEntity?.EntityTypeData ?? new Synergis.Common.Enumerations.EntityTypeData(EntityType));
        }

        /// <summary>
        /// Called to indicate the proper end of the initialization phase
        /// </summary>
        protected void EndInitialize()
        {
            IsInitialized = true;
            IsDirty = false;
            IsCustomFieldDirty = false;
        }

        /// <summary>
        /// Gets a trimmed version of the value provided.
        /// </summary>
        protected string GetTrimmedValue(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return value.Trim();
        }

        /// <summary>
        /// Template function to post the changes to the database
        /// </summary>
        protected virtual Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity SaveToEntity
            (Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity boEntity)
        {
            if (boEntity != null)
            {
                boEntity.Name = GetTrimmedValue(Name);
                boEntity.Description = GetTrimmedValue(Description);

                // Partition might have been removed
                foreach (Guid partitionGuid in boEntity.Partitions.Except(Partitions))
                {
                    Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOPartition partition =
                        Proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOPartition>(partitionGuid);
                    partition?.RemoveChild(boEntity.EntityGuid);
                }

                foreach (Guid partitionGuid in Partitions.Except(boEntity.Partitions))
                {
                    Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOPartition partition =
                        Proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOPartition>(partitionGuid);
                    partition?.AddChild(boEntity.EntityGuid);
                }

                if (IsCustomFieldDirty)
                {
                    CustomFields.SaveCustomFieldList(boEntity);
                }

            }

            return boEntity;
        }

        /// <summary>
        /// Raise the ValueChanged event to indicate the entity has been modified
        /// </summary>
        protected void ValueChanged()
        {
            IsDirty = true;
            Modified?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Subscribes to the customFields events.
        /// </summary>
        private void SubscribeCustomFields(CustomFieldsModel customFields)
        {
            if (customFields != null)
            {
                customFields.CustomFieldItemValueChanged += OnCustomFieldItemValueChanged;
            }
        }

        /// <summary>
        /// Unsubscribes from the customFields events.
        /// </summary>
        private void UnsubscribeCustomFields(CustomFieldsModel customFields)
        {
            if (customFields != null)
            {
                customFields.CustomFieldItemValueChanged -= OnCustomFieldItemValueChanged;
            }
        }
    }
}
