/*
 * Shows a tile layout entity as a pin that opens its content when clicked. Initialize and
 * OnEntityIdChanged load the layout entity, whose custom icon IsUpdateRequired compares with the
 * cached one. Update applies the new icon on the dispatcher. A single click goes through the base
 * single-click handling when the layout holds a camera or sequence, and otherwise through
 * HandleDoubleClick, which asks the map host to display the layout. HideTile also clears the
 * selection.
 */
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Items
{
    /// <summary>
    /// The layer guid must match the one LayerId returns, and the pin is available only with the
    /// tile-layouts feature.
    /// </summary>
    [MapLayer("{9B870E9C-8F7C-4A11-BC65-E7EF4208C305}", (int)MapCaptions.CaptionTileLayouts, MapScales.District)]
    [FeatureAvailability(FeatureId.LicensedFeatureTileLayouts)]
    public class TileLayout : EntityMapItem
    {
        #region Attributes

        /// <summary>
        /// Loaded in Initialize and reloaded in OnEntityIdChanged. While it is null, icon-based
        /// updates are skipped.
        /// </summary>
        private IBOTileLayout m_boTileLayout;

        #endregion

        #region Properties

        public override Guid LayerId
        {
            get
            {
                return new Guid("{9B870E9C-8F7C-4A11-BC65-E7EF4208C305}");
            }
        }

        public override IList<EntityType> SupportedEntityTypes
        {
            get
            {
                return new List<EntityType>
                {
                  EntityType.TileLayout
                };
            }
        }

        public override Guid Type
        {
            get
            {
                return EntityTypeId.TileLayout;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Static initializer that override the default style key. This is how we linked the style details
        /// to the current type.
        /// </summary>
        static TileLayout()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TileLayout), new FrameworkPropertyMetadata(typeof(TileLayout)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TileLayout"/> class.
        /// </summary>
        public TileLayout()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TileLayout"/> class.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        public TileLayout(Guid entityId)
            : base(entityId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TileLayout"/> class.
        /// </summary>
        /// <param name="tileLayout">The tile layout.</param>
        public TileLayout(MOTileLayout tileLayout)
            : base(tileLayout)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes this map item
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="mapInstance">The map host.</param>
        public override void Initialize(IWorkspace workspace, IMapInstance mapInstance)
        {
            base.Initialize(workspace, mapInstance);

            if (workspace != null)
            {
                m_boTileLayout = workspace.Proxy.EntityManager.GetEntity<IBOTileLayout>(EntityId);
            }
        }

        public override void OnApplyTemplate()
        {
            // Unlike the macro pin, the default icon and selection ellipse are set before
            // base.OnApplyTemplate runs.
            if (Icon == null)
            {
                Icon = this.Template.Resources["TileLayoutImage"] as BitmapSource;
            }

            EllipseSelection = Template.FindName("PART_Ellipse", this) as System.Windows.Shapes.Ellipse;

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Determines whether this item requires an update with the specified <see cref="EventUpdateData"/> instance.
        /// </summary>
        /// <param name="update">The <see cref="EventUpdateData"/> instance containing the event data.</param>
        /// <returns>
        /// <c>true</c> if this item needs to be updated with the specified data; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsUpdateRequired(EventUpdateData update)
        {
            if (base.IsUpdateRequired(update))
            {
                return true;
            }

            // Besides a custom icon change, any update for this layout whose valid flags include
            // Entities also counts, so changes to the layout's member entities lead to an update.
            if ((update.EntityGuid == m_entityId) &&
                (update.EntityType == EntityType.TileLayout))
            {
                if (m_boTileLayout != null && m_boTileLayout.CustomIcon != m_customIconId)
                {
                    return true;
                }

                if (update.ValidFlag.HasFlag(ValidFlags.Entities))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Passes event update data to the item.
        /// </summary>
        /// <param name="updateData"> The update data. </param>
        public override void Update(EventUpdateData updateData)
        {
            base.Update(updateData);

            if (m_boTileLayout == null)
            {
                return;
            }
            Action updateAction = delegate
            {
                // Checked again because the delegate runs later, when the dispatcher reaches it.
                if (m_boTileLayout == null)
                {
                    return;
                }

                m_customIconId = m_boTileLayout.CustomIcon;
                if (m_customIconId != Guid.Empty)
                {
                    // The custom icon uses the small image here, while the macro pin uses the
                    // large one.
                    Icon = EntityImage.GetSmallImage(Proxy, m_entityId, false, false, m_customIconId);
                }
                else
                {
                    // Template is checked for null so that an update arriving before the template
                    // is applied does not fail; the icon is then left unchanged.
                    if (this.Template != null)
                    {
                        Icon = this.Template.Resources["TileLayoutImage"] as BitmapSource;
                    }
                }
            };

            Dispatcher.BeginInvoke(updateAction);
        }

        protected override bool HandleSingleClick()
        {
            // The layout is looked up afresh through the workspace proxy rather than taken from
            // m_boTileLayout.
            IBOTileLayout tileLayout = this.Workspace.Proxy.EntityManager.GetEntity<IBOTileLayout>(EntityId);
            if (tileLayout != null)
            {
                // Prefetching the member entities before the per-entity lookups below lets the
                // entity manager serve them together.
                PrefetchHelper.PrefetchEntitiesStandard(this.Workspace.Proxy, tileLayout.Entities);
                // Check if there's at least one camera or sequence to display
                if (tileLayout.Entities.Select(entityGuid => this.Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid)).Any(boEntity => boEntity is IBOCamera || boEntity is IBOSequence))
                {
                    return base.HandleSingleClick();
                }
            }

            // A layout with no camera or sequence but at least one non-empty member guid is opened
            // as if double-clicked. For example, a layout holding only a door guid goes to
            // HandleDoubleClick, while a layout whose members are all Guid.Empty returns false.
            if (tileLayout != null)
            {
                if (tileLayout.Entities.Any(e => e != Guid.Empty))
                {
                    return HandleDoubleClick();
                }
            }

            return false;
        }


        protected override bool HandleDoubleClick()
        {
            // The map host receives only this layout's own id; the true flag is passed through as
            // shown.
            MapHost.DisplayEntities(new List<Guid> { EntityId }, true);
            return true;
        }

        public override void HideTile(bool shouldKeepBubblesOpen = false)
        {
            // The selection is cleared after the base class hides the tile, so the pin does not
            // stay selected once hidden.
            base.HideTile(shouldKeepBubblesOpen);
            IsSelected = false;
        }

        /// <summary>
        /// Creates an instance of a specific internal map object (holding only data)
        /// </summary>
        /// <returns>IMapObject</returns>
        protected override IMapObject CreateMapObject()
        {
            return new MOTileLayout();
        }
        /// <summary>
        /// Reloads the tile layout entity when the entity id changes.
        /// </summary>
        protected override void OnEntityIdChanged()
        {
            base.OnEntityIdChanged();
            // Without a proxy, the cached entity keeps its previous value even though the id
            // changed.
            if (Proxy != null)
            {
                m_boTileLayout = Proxy.EntityManager.GetEntity<IBOTileLayout>(EntityId);
            }
        }
        #endregion
    }
}
