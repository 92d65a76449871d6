using System;
using Lantedor.Platform.Common.Core;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    /// <summary>
    /// A node of the drill down tree that shows an entity.
    /// </summary>
    public class EntityDrillDownTreeNode : DrillDownTreeNode, IComparable
    {
        public EntityDrillDownTreeNode(string entityName, EntityType entityType, Guid entityGuid, IDatastoreProxy proxy)
            : base(true)
        {
            Text = entityName;
            CategoryType = entityType;
            EntityGuid = entityGuid;
            Icon = EntityImage.GetSmallImage(proxy, entityGuid, false);
        }

        /// <summary>
        /// Gets the guid of the entity.
        /// </summary>
        public Guid EntityGuid { get; private set; }

        /// <summary>
        /// Gets the type of the entity.
        /// </summary>
        public EntityType CategoryType { get; private set; }

        /// <summary>
        /// Gets or sets the entity to go to instead of this one (e.g. the door of an access point).
        /// </summary>
        public Guid OverrideGotoEntityGuid { get; set; }

        public override bool CanNavigateTo
        {
            get { return true; }
        }

        /// <summary>
        /// Orders the nodes by their text, as the category shows them.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as EntityDrillDownTreeNode;
            return other == null ? 1 : string.Compare(Text, other.Text, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
