using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// ----------------------------------------------------------------------------------------------------
    /// <summary>
    /// Abstract class to be overridden to specialize the behaviour of the entity filter.
    /// </summary>
    /// ----------------------------------------------------------------------------------------------------
    public abstract class EntityFilterConfig
    {
        #region Public Properties

        /// ------------------------------------------------------------------------------------------------
        /// <summary>
        /// If it is allowed to check synchronized entities
        /// </summary>
        /// ------------------------------------------------------------------------------------------------
        public virtual bool AllowSynchronizedEntities
        {
            get
            {
                return true;
            }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets whether offline entities are shown.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        public virtual bool AreOfflineEntitiesShown
        {
            get { return true; }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets whether when checking an item, its parent will be automatically checked as well, if possible.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        public virtual bool AutoCheckParent
        {
            get { return true; }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets whether to use a new view instead of the current view (Logical, Physical, etc.)
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        public virtual Type BrowserViewType
        {
            get { return null; }
        }

        /// ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets a dictionary of specific browser view type to use.
        /// </summary>
        /// ------------------------------------------------------------------------------------------------
        public virtual Dictionary<EntityType, Type> SpecificBrowserViewTypes
        {
            get { return null; }
        }

        /// ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets specific selectable entity types as a dictionary entry where the key is the root entity
        /// for which we want to specify a set of entity types and the value is a list of entity
        /// types that are allowable.
        /// </summary>
        /// ------------------------------------------------------------------------------------------------
        public virtual Dictionary<EntityType, List<EntityType>> SpecificSelectableEntityTypes
        {
            get { return null; }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the entity types that the filter contains.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        public virtual IEntityTypeCollection EntityTypes
        {
            get { return null; }
        }

        /// ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the list of entities to exclude.
        /// </summary>
        /// ------------------------------------------------------------------------------------------------
        public virtual List<Guid> ExcludedEntities
        {
            get { return null; }
        }

        /// ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the list of entity types to exclude.
        /// </summary>
        /// ------------------------------------------------------------------------------------------------
        public virtual IEntityTypeCollection ExcludedEntityTypes
        {
            get { return null; }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets whether the check all option is available.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        public virtual bool IsCheckable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the selectable entity types.
        /// </summary>
        public virtual IList<EntityType> SelectableEntityTypes
        {
            get { return null; }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the selection mode.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        public virtual SelectionMode SelectionMode
        {
            get { return SelectionMode.Extended; }
        }

        /// ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the role types to take into account when calculating included entities. 
        /// May be null, in which case, the sub-roles will be included, but the specific roles will be ignored.
        /// </summary>
        /// ------------------------------------------------------------------------------------------------
        public virtual List<Guid> RoleTypes
        {
            get { return new List<Guid>(); }
        }

        #endregion Public Properties
    }
}
