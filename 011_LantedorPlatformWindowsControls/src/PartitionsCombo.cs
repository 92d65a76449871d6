/*
 * Turns the entity browser drop-down into a partition picker that allows an empty choice and
 * filters entries by a required privilege. The filter is pushed into the partition view provider
 * from three places: when RequiredPrivilege changes, at the end of Initialize, and whenever the
 * entity manager reports a new partition. Each selection change is copied into the read-only
 * SelectedPartition before the base handler runs.
 */
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Platform.Windows.Controls
{
    public sealed class PartitionsCombo : ComboEntityBrowser
    {
        /// <summary>
        /// Defaults to Privilege.None, and every change re-applies the filter through the static
        /// callback.
        /// </summary>
        public static readonly DependencyProperty RequiredPrivilegeProperty =
           DependencyProperty.Register("RequiredPrivilege", typeof(Privilege), typeof(PartitionsCombo), new UIPropertyMetadata(Privilege.None, OnPropertyRequiredPrivilegeChanged));

        public Privilege RequiredPrivilege
        {
            get { return (Privilege)GetValue(RequiredPrivilegeProperty); }
            set { SetValue(RequiredPrivilegeProperty, value); }
        }

        /// <summary>
        /// The read-only key keeps the setter private, so only OnSelectionChanged writes this
        /// value, which stays Guid.Empty until a selection is made.
        /// </summary>
        private static readonly DependencyPropertyKey SelectedPartitionPropertyKey =
            DependencyProperty.RegisterReadOnly("SelectedPartition", typeof(Guid), typeof(PartitionsCombo), new PropertyMetadata(Guid.Empty));

        public Guid SelectedPartition
        {
            get => (Guid)GetValue(SelectedPartitionPropertyKey.DependencyProperty);
            private set => SetValue(SelectedPartitionPropertyKey, value);
        }

        public PartitionsCombo()
        {
            ViewType = typeof(EntityBrowserPartitionView);
            IsEmptyGuidAllowed = true;
        }

        private static void OnPropertyRequiredPrivilegeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast with a null check makes the callback do nothing for any other owner type.
            PartitionsCombo combo = (sender as PartitionsCombo);
            if (combo != null)
            {
                combo.OnRequiredPrivilegeChanged();
            }
        }

        protected override void OnSelectionChanged()
        {
            // Set before the base call, so anything that call triggers already sees the new
            // partition.
            SelectedPartition = SelectedEntity;
            base.OnSelectionChanged();
        }

        private void OnEntityManagerEntityAdded(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityAddedEventArgs e)
        {
            // The filter is re-applied once per partition insert, so a batch holding three
            // partitions applies it three times.
            foreach (EventInsertData insertEvent in e.Updates)
            {
                if (insertEvent.EntityType == EntityType.Partition)
                {
                    //A partition has just been added.
                    //We need to re-apply the privilege filter.
                    OnRequiredPrivilegeChanged();
                }
            }
        }

        private void OnRequiredPrivilegeChanged()
        {
            // When no partition view provider is found, the filter is skipped without error.
            EntityBrowserPartitionView provider = GetProvider(typeof(EntityBrowserPartitionView)) as EntityBrowserPartitionView;
            if (provider != null)
            {
                provider.ApplyPrivilegeOnSelectableItems(RequiredPrivilege);
            }
        }

        public override void Initialize(IWorkspace workspace)
        {
            // A null Proxy is reported as a null workspace argument.
            if (workspace == null || workspace.Proxy == null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }

            base.Initialize(workspace);
            OnRequiredPrivilegeChanged();
            //Clear the initial collection of selectable entity types.
            SelectableEntityTypes.Clear();
            SelectableEntityTypes.Add(EntityType.Partition);
            Refresh();
        }

        protected override void SubscribeProxy()
        {
            base.SubscribeProxy();
            if (Proxy != null && Proxy.EntityManager != null)
            {
                // The same delegate is removed in UnsubscribeProxy, which keeps each subscribe and
                // unsubscribe pair balanced.
                Proxy.EntityManager.EntityAdded += OnEntityManagerEntityAdded;
            }
        }

        protected override void UnsubscribeProxy()
        {
            base.UnsubscribeProxy();
            if (Proxy != null && Proxy.EntityManager != null)
            {
                Proxy.EntityManager.EntityAdded -= OnEntityManagerEntityAdded;
            }
        }
    }
}
