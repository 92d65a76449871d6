namespace Lantedor.Platform.Windows.Controls
{
    using Lantedor.Concurrency;
    using Lantedor.Sentinel.DSProxy.Helpers;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// An abstract browser item that represents an Access rights entity.
    /// </summary>
    public abstract class AccessRightBrowserItem : BrowserItem
    {
        /// <summary>
        /// Dependency property that determines if the accepted user can be modified
        /// </summary>
        public static readonly DependencyProperty CanChangeAcceptedProperty = DependencyProperty.Register(nameof(CanChangeAccepted), typeof(bool), typeof(AccessRightBrowserItem), new PropertyMetadata(false));

        /// <summary>
        /// Dependency property data field to indicate if the partition admin option should be displayed or not.
        /// </summary>
        public static readonly DependencyProperty DisplayAdminProperty = DependencyProperty.Register("DisplayAdmin", typeof(bool), typeof(AccessRightBrowserItem), new PropertyMetadata(false));

        /// <summary>
        /// Key of the read-only dependency property holding the image of the first ancestor that grants the access.
        /// </summary>
        private static readonly DependencyPropertyKey FirstAncestorImagePropertyKey = DependencyProperty.RegisterReadOnly(nameof(FirstAncestorImage), typeof(ImageSource), typeof(AccessRightBrowserItem), new PropertyMetadata());

        /// <summary>
        /// Key of the read-only dependency property holding the names of the ancestors that grant the access.
        /// </summary>
        private static readonly DependencyPropertyKey FirstAncestorNamePropertyKey = DependencyProperty.RegisterReadOnly(nameof(FirstAncestorName), typeof(string), typeof(AccessRightBrowserItem), new PropertyMetadata());

        /// <summary>
        /// Key of the read-only dependency property indicating whether the access is inherited.
        /// </summary>
        private static readonly DependencyPropertyKey HasInheritancePropertyKey = DependencyProperty.RegisterReadOnly(nameof(HasInheritance), typeof(bool), typeof(AccessRightBrowserItem), new PropertyMetadata(false));

        /// <summary>
        /// Dependency property that determines if the entity has been accepted by the user
        /// </summary>
        public static readonly DependencyProperty IsAcceptedUserProperty = DependencyProperty.Register(nameof(IsAcceptedUser), typeof(bool), typeof(AccessRightBrowserItem), new PropertyMetadata(false));

        /// <summary>
        /// Backing field for Partition and setter of partition.
        /// </summary>
        protected IBOPartition m_partition;

        /// <summary>
        /// Gets or sets a value indicating whether the partition admin checkbox was changed internally.
        /// this prevents triggering other internal changes when the check box is changed.
        /// </summary>
        protected bool m_isInternalPartitionAdminCheck;

        /// <summary>
        /// Gets a value indicating whether the user can modify the partition.
        /// </summary>
        public abstract bool CanUserModifyPartition { get; }

        ///<inheritdoc/>
        public override ValidFlags MonitoredValidFlags => ValidFlags.Modified | ValidFlags.Deleted | ValidFlags.Name | ValidFlags.Notes | ValidFlags.Description | ValidFlags.HierarchyChildren | ValidFlags.Hierarchy | ValidFlags.Icon;

        /// <summary>
        /// Gets a value indicating whether the user can change partition acceptances.
        /// This DependencyProperty only tells the UI if the check status of an item can be changed (by checking partition.UserAccessState[UserGuid].CanEditState),
        /// to write the user access on the server, use UpdatePartition.
        /// </summary>
        public bool CanChangeAccepted
        {
            get { return (bool)GetValue(CanChangeAcceptedProperty); }
            private set { SetValue(CanChangeAcceptedProperty, value); }
        }

        /// <summary>
        /// Gets or sets an image representing the ancestor that grants the access.
        /// </summary>
        public ImageSource FirstAncestorImage
        {
            get { return (ImageSource)GetValue(FirstAncestorImagePropertyKey.DependencyProperty); }
            private set { SetValue(FirstAncestorImagePropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the name of the first ancestor that grants the access.
        /// </summary>
        public string FirstAncestorName
        {
            get { return (string)GetValue(FirstAncestorNamePropertyKey.DependencyProperty); }
            private set { SetValue(FirstAncestorNamePropertyKey, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this entity inheritance is broken.
        /// </summary>
        public bool HasInheritance
        {
            get { return (bool)GetValue(HasInheritancePropertyKey.DependencyProperty); }
            private set { SetValue(HasInheritancePropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the selected user has access to this entity.
        /// </summary>
        public bool IsAcceptedUser
        {
            get { return (bool)GetValue(IsAcceptedUserProperty); }
            private set { SetValue(IsAcceptedUserProperty, value); }
        }

        /// <summary>
        /// Get or sets a value indicating that the access was granted through an unavailable ancestor.
        /// </summary>
        public bool AccessDefinedThroughUnavailableAncestor { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is refreshing.
        /// </summary>
        public bool IsRefreshing { get; private set; }

        /// <summary>
        /// Gets or sets the PrivilegedEntity to get access rights which is needed to check.
        /// </summary>
        protected IBOPrivilegedEntity PrivilegedEntity { get; set; }

        ///<inheritdoc/>
        protected override string UniqueIdentifier
        {
            get
            {
                if (Presenter.ViewType == typeof(EntityBrowserFlatView))
                {
                    return base.UniqueIdentifier;
                }

                string baseUniqueIdentifier = base.UniqueIdentifier;
                if (Entity != null && Entity.EntityGuid == Guids.SystemPartition)
                {
                    return " 11" + baseUniqueIdentifier;
                }

                return " 10" + baseUniqueIdentifier;
            }
        }

        /// <summary>
        /// Gets the partition object.
        /// </summary>
        public virtual IBOPartition Partition
        {
            get
            {
                if (m_partition == null && Proxy != null)
                {
                    m_partition = m_boEntity as IBOPartition;
                }

                return m_partition;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessRightBrowserItem"/> class.
        /// </summary>
        public AccessRightBrowserItem(
            Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace,
            EntityBrowserPresenter presenter,
            IBOEntity boEntity,
            IBOPrivilegedEntity privilegedEntity,
            CallflowExecutor callflowExecutor)
            : base(workspace, presenter, boEntity)
        {
            PrivilegedEntity = privilegedEntity;
            Children.Add(BrowserItem.Empty);
            callflowExecutor.BeginExecute(Refresh(false), null, null);
        }

        /// <summary>
        /// Called when [property is partition admin changed].
        /// </summary>
        private static void OnPropertyIsPartitionAdminChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
        {
            if (dep is AccessRightBrowserItem item)
            {
                item.OnIsPartitionAdminChanged();
            }
        }

        ///<inheritdoc/>
        protected override void OnAfterIsCheckedChanged()
        {
            // Do nothing
        }

        ///<inheritdoc/>
        protected override void OnIsCheckedChanged()
        {
            base.OnIsCheckedChanged();
            IsAcceptedUser = IsChecked;

            if (IsRefreshing || m_isInternalCheck || Presenter.IsRefreshing)
            {
                return;
            }

            Callflow.BeginExecute(ProcessCheckStateChange(IsAcceptedUser), null);
        }

        ///<inheritdoc/>
        protected override void OnIsExpandedChanged()
        {
            base.OnIsExpandedChanged();
            if (IsExpanded == true)
            {
                var presenter = Presenter.Provider as EntityBrowserAccessRightsView;
                if (presenter != null)
                {
                    presenter.UpdatePartition(Partition, true, false);
                }
            }
        }

        /// <summary>
        /// Refresh the item based on the partition.
        /// </summary>
        public IEnumerator<IContinuation> Refresh(bool refreshPartialCheck)
        {
            var view = Presenter.Provider as EntityBrowserAccessRightsView;
            if (view != null)
            {
                Dispatcher.BeginInvoke((Action)view.StartRefresh);
            }

            IsRefreshing = true;
            AccessDefinedThroughUnavailableAncestor = false;

            bool canChangeAccepted = false;
            bool hasInheritance = false;
            bool isAcceptedUser = false;
            string firstAncestorName = null;
            bool isCheckable = false;
            bool? isPartialChecked = default;
            ImageSource firstAncestorImage = null;

            try
            {
                var partition = Partition;
                if (view != null && partition != null)
                {
                    if (PrivilegedEntity.IsAdministrator == true)
                    {
                        isAcceptedUser = true;
                    }
                    else
                    {
                        var partitionInfo = partition.GetPartitionInfoForUser(PrivilegedEntity.EntityGuid);
                        if (view.PartitionsDefinedByUnavailableAncestors.ContainsKey(partition.EntityGuid))
                        {
                            AccessDefinedThroughUnavailableAncestor = true;
                            isAcceptedUser = view.PartitionsDefinedByUnavailableAncestors[partition.EntityGuid];
                        }
                        else
                        {
                            isAcceptedUser = partitionInfo.HasAccess;
                            canChangeAccepted = !partitionInfo.HasUnavailableAncestor && partitionInfo.CanEditState && CanUserModifyPartition;
                        }

                        string firstAncestorImageString = GetAncestorsRepresentation(partitionInfo, out firstAncestorImage);
                        firstAncestorName = firstAncestorImageString;
                        hasInheritance = firstAncestorImageString.Length > 0;
                    }

                    yield return DispatcherContinuation.Switch(Dispatcher);

                    IsCheckable = true;

                    try
                    {
                        Presenter.IsCheckingInternal = true;
                        m_isInternalCheck = true;
                        IsChecked = isAcceptedUser;
                    }
                    finally
                    {
                        Presenter.IsCheckingInternal = false;
                        m_isInternalCheck = false;
                    }

                    yield return ThreadPoolContinuation.Switch();
                    isCheckable = canChangeAccepted;

                    if (refreshPartialCheck)
                    {
                        view.UpdateTreeWith(Partition, new HashSet<Guid>());
                    }

                    isPartialChecked = view.PartiallyCheckedPartitions.Contains(partition.EntityGuid);
                }
            }
            finally
            {
                IsRefreshing = false;
            }

            yield return DispatcherContinuation.Switch(Dispatcher);

            HasInheritance = hasInheritance;
            FirstAncestorName = firstAncestorName;
            IsCheckable = isCheckable && !Presenter.ShowOnlyCheckedEntities; // Disable check if in "Accepted" filter view
            IsAcceptedUser = isAcceptedUser;
            FirstAncestorImage = firstAncestorImage;
            if (isPartialChecked.HasValue)
            {
                IsPartialChecked = isPartialChecked.Value;
            }

            if (view != null)
            {
                if (Presenter.ShowOnlyCheckedEntities && !IsChecked && !IsPartialChecked)
                {
                    view.RemoveItem(this);
                }

                view.StopRefresh();
            }

            yield return new CallFlowReturn();
        }

        ///<inheritdoc/>
        protected override bool OnIsPartialCheckedCoerceValue(bool value)
        {
            // Do not revert the check state as this level of the hierarchy won't grant more access.
            return value;
        }

        /// <summary>
        /// Called when the property IsPartitionAdmin changed.
        /// </summary>
        protected void OnIsPartitionAdminChanged()
        {
            if (IsRefreshing || m_isInternalPartitionAdminCheck)
            {
                return;
            }

            var partition = Partition;
            if (partition != null)
            {
                partition.AddUserAccess(PrivilegedEntity.EntityGuid);
                var view = Presenter.Provider as EntityBrowserAccessRightsView;
                if (view != null)
                {
                    view.UpdatePartition(Partition, true, true);
                }
            }
        }

        ///<inheritdoc/>
        protected override bool OnIsCheckedCoerceValue(bool value)
        {
            // Do not revert the check state as this is controlled server-side.
            return value;
        }

        ///<inheritdoc/>
        protected override void RemovePartialCheck()
        {
            //Do nothing
        }

        /// <summary>
        /// Grants or revokes the partition access of the privileged entity according to the check state.
        /// </summary>
        private IEnumerator<IContinuation> ProcessCheckStateChange(bool isChecked)
        {
            yield return DispatcherContinuation.Switch(Dispatcher);

            var view = Presenter.Provider as EntityBrowserAccessRightsView;
            if (view != null)
            {
                view.StartRefresh();
                yield return ThreadPoolContinuation.Switch();

                try
                {
                    var partition = Partition;
                    if (partition != null)
                    {
                        if (isChecked)
                        {
                            partition.AddUserAccess(PrivilegedEntity.EntityGuid);
                        }
                        else
                        {
                            partition.RemoveUserAccess(PrivilegedEntity.EntityGuid);
                        }

                        view.UpdatePartitionCheckState(partition);
                    }
                }
                finally
                {
                    Dispatcher.BeginInvoke((Action)view.StopRefresh);
                }
            }

            yield return new CallFlowReturn();
        }

        /// <summary>
        /// Gets the ancestors representation with a string split by ','.
        /// </summary>
        private string GetAncestorsRepresentation(PartitionAccessInfo partitionAccessInfo, out ImageSource firstAncestorImage)
        {
            firstAncestorImage = null;

            // This can happen if the user has a partition AdGroups in his ancestors but he belongs to an ad group different from this one.
            if (partitionAccessInfo.HasUnavailableAncestor)
            {
                return TLanguage.GetString(10871);
            }

            var activeAncestors = partitionAccessInfo.AccessStateFromUserGroups;
            int activeAncestorCount = 0;
            var sb = new StringBuilder();
            foreach (var ancestor in activeAncestors)
            {
                var group = Proxy.EntityManager.GetEntity<IBOUserGroup>(ancestor);
                if (group != null)
                {
                    activeAncestorCount++;
                    if (activeAncestorCount == 1)
                    {
                        firstAncestorImage = group.Type != EntityType.Unknown ? ImageProvider.GetImageSource(group.Type.GetSmallImage()) : null;
                        sb.Append(group.Name);
                    }
                    else
                    {
                        sb.Append(", " + group.Name);
                    }
                }
            }

            return sb.ToString();
        }
    }
}
