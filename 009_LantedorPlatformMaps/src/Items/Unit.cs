/*
 * Provides an abstract map item for unit entities that keeps a list of the unit's linked entities.
 * The list is refreshed when the item is initialized and when its entity id changes, and only when
 * the id is non-empty and a map host exists. A double click is never handled here. A single click
 * is handled only when the item is already selected, in which case it is selected again on the map
 * host.
 */
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace Lantedor.Platform.Maps.Items
{
    /// <summary>
    /// Represents a unit in the map.
    /// </summary>
    public abstract class Unit : EntityMapItem
    {
        #region Attributes

        /// <summary>
        /// List of linked entities.
        /// </summary>
        protected List<Guid> m_linkedEntities;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Unit"/> class.
        /// </summary>
        public Unit()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Unit"/> class.
        /// </summary>
        /// <param name="entityId">The entity.</param>
        public Unit(Guid entityId)
            : base(entityId)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="Unit" /> class.
        /// </summary>
        /// <param name="unit">The unit.</param>
        public Unit(MOUnit unit): base(unit)
        {

        }

        #endregion

        #region Methods

        protected override void OnEntityIdChanged()
        {
            base.OnEntityIdChanged();
            // Keeps the linked list in step with the new entity id, subject to the same conditions
            // as UpdateLinkedEntities.
            UpdateLinkedEntities();
        }

        /// <summary>
        /// Initializes this item processing
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="mapInstance"> The map Host</param>
        public override void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Lantedor.Platform.Interfaces.Maps.IMapInstance mapInstance)
        {
            base.Initialize(workspace, mapInstance);
            // Runs after the base initialization.
            UpdateLinkedEntities();
        }

        /// <summary>
        /// Fills the map object with the properties of this entity
        /// </summary>
        /// <param name="obj">The obj.</param>
        protected override void FillMapObject(Lantedor.Platform.Interfaces.Maps.IMapObject obj)
        {
            base.FillMapObject(obj);
        }

        /// <summary>
        /// Handles the <see cref="MapItem.DoubleClick" /> event.
        /// </summary>
        /// <returns></returns>
        protected override bool HandleDoubleClick()
        {
            // Always false, so double clicks on a unit are reported as unhandled.
            return false;
        }

        protected override bool HandleSingleClick()
        {
            // Without a map host or with an empty entity id, the click is unhandled. An unselected
            // unit also returns false without calling SelectItem.
            if (MapHost != null && EntityId != Guid.Empty)
            {
                if (IsSelected)
                {
                    MapHost.SelectItem(this);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Update the linked entities.
        /// </summary>
        private void UpdateLinkedEntities()
        {
            if (m_entityId != Guid.Empty)
            {
                if (MapHost != null)
                {
                    // The list is replaced by the helper's result for this entity, looked up
                    // through the proxy.
                    m_linkedEntities = MapsHelper.GetLinkedEntities(Proxy, m_entityId);
                }
            }
        }

        #endregion
    }
}
