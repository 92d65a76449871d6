/*
 * Describes one entry of a configuration page's navigation bar: the entity types and role ids it
 * browses, its default and partition view types, and the sub-task object that serves as its
 * content and header source. The convenience constructors all funnel into the five-argument one,
 * which copies the input lists and derives the header.
 */
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Windows.Controls;

namespace Lantedor.Synergis.Windows.Data.Pages
{
    /// <summary>
    /// A sub-task of a configuration page in its navigation bar: the entity and role types it browses with its views, or
    /// its custom items.
    /// </summary>
    public class ConfigToolNavigationBarItem : NavigationBarItem
    {
        /// <summary>
        /// A single entity type is both the browsed type and the sub-task, with no views or roles.
        /// </summary>
        public ConfigToolNavigationBarItem(EntityType entityType)
            : this(new List<EntityType> { entityType }, null, null, entityType)
        {
        }

        public ConfigToolNavigationBarItem(IEnumerable<EntityType> entityTypes, Type defaultViewType, Type partitionViewType, object subTask)
            : this(entityTypes, null, defaultViewType, partitionViewType, subTask)
        {
        }

        public ConfigToolNavigationBarItem(IEnumerable<EntityType> entityTypes, IEnumerable<Guid> roles, Type defaultViewType, Type partitionViewType, object subTask)
        {
            // A null list becomes empty, so EntityTypes is never null; Roles, by contrast, stays
            // null when none are given.
            EntityTypes = new List<EntityType>(entityTypes ?? new EntityType[0]);
            Roles = roles != null ? new List<Guid>(roles) : null;
            DefaultViewType = defaultViewType;
            PartitionViewType = partitionViewType;
            SubTask = subTask;
            Content = subTask;
            // An EntityType sub-task shows its definition's plural upper-case resource name; any
            // other sub-task, such as a custom item, shows its string form, and null gives an
            // empty string.
            Header = subTask is EntityType ? TLanguage.GetString(GlobalTypes.GetEntityDefinition((EntityType)subTask).PluralNameUpperCaseResourceID) : Convert.ToString(subTask);
        }

        public ConfigToolNavigationBarItem(TaskCustomItem customItem)
            : this(null, null, null, customItem)
        {
        }

        public ConfigToolNavigationBarItem(SubTask subTask, IList<NavigationBarItem> subItems)
            : this(null, null, null, subTask)
        {
            // Only this constructor sets SubItems; every other leaves it null.
            SubItems = subItems;
        }

        public Type DefaultViewType { get; }

        public IList<EntityType> EntityTypes { get; }

        public Type PartitionViewType { get; }

        public IList<Guid> Roles { get; }

        public IList<NavigationBarItem> SubItems { get; }

        public object SubTask { get; }

        /// <summary>
        /// Gets whether the sub-task has a view that shows partitions.
        /// </summary>
        public bool SupportsPartitions
        {
            get { return PartitionViewType != null; }
        }
    }
}
