/*
 * Bridges an entity browser control (m_entityBrowser) and the filter's EntityCriteria value, in
 * both directions. SetParameters configures the browser from the objParams it receives
 * (EntityFilterConfig subclasses, provider types, entity types, Flags and a WarningMode), and
 * Initialize hands the workspace to the browser. The browser's Refreshed, CheckedItemsChanged and
 * SelectionChanged events call RefreshValue, which builds a new EntityCriteria from the checked or
 * selected items, but only after the first Refreshed event. InitializeValue goes the other way and
 * pushes a stored criteria into the browser. ValidateState, RefreshIsEmpty, UpdateWarnings and
 * UpdateSummary all derive their results from Value and the browser state, and Dispose unhooks the
 * handlers added in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Common.Extensions;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Configuration;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Criterias;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using ApplicationSettings = Lantedor.Synergis.Configuration.ApplicationSettings;
using FeatureManager = Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// ----------------------------------------------------------------------------------------------------
    /// <summary>
    /// Filter to select a list of entities.
    /// </summary>
    /// ----------------------------------------------------------------------------------------------------
    public partial class EntityFilter : FilterBase
    {
        #region Private Fields

        /// <summary>
        /// Passed to every Warning that UpdateWarnings creates. It stays IconEveryLevel unless
        /// SetParameters receives a WarningMode argument.
        /// </summary>
        private WarningMode _warningMode = WarningMode.IconEveryLevel;
        /// <summary>
        /// Set to true by the first Refreshed event and never cleared in this class. Until then
        /// RefreshValue leaves Value unchanged, so check or selection events that arrive before the
        /// browser has loaded do not replace a Value restored by InitializeValue.
        /// </summary>
        private bool _browserRefreshed;

        #endregion Private Fields

        #region Flags

        /// <summary>
        /// Bit flags that can be OR-ed together and passed as a single element of the SetParameters
        /// arguments. SetParameters reads three of these bits.
        /// </summary>
        [Flags]
        public enum Flags : int
        {
            AreOfflineEntitiesShown = 1,
            AutoCheckParent = 2,
            IsCheckable = 4,
            AcceptEmptyGuid = 8,
            ShowMembers = 16,
            ShowInactive = 32,
            Users = 64,
            NotSortedByEntityTypeId = 128,
            /// <summary>
            /// 7 = 1 + 2 + 4, so Default turns on AreOfflineEntitiesShown, AutoCheckParent and
            /// IsCheckable together.
            /// </summary>
            Default = 7
        }

        #endregion Flags

        #region Public Properties

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Sets the default type in the entity browser.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        public EntityType DefaultEntityType
        {
            // Write-only; the value goes straight to the browser and is not stored by the filter.
            set { m_entityBrowser.DefaultEntityType = value; }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Set the entity types to show.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        public List<EntityType> EntityTypes
        {
            set
            {
                // Clearing first makes each assignment replace the previous set of types. The
                // value must not be null, because the foreach below would then throw.
                m_entityBrowser.EntityTypes.Clear();

                foreach (var entityType in value)
                {
                    // Every type is added with an empty byte array, the same as a bare EntityType
                    // argument in SetParameters.
                    m_entityBrowser.EntityTypes.Add(entityType, Array.Empty<byte>());
                }
            }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets or sets whether the advanced search mode is available.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        public bool IsAdvancedSearchAvailable
        {
            get { return m_entityBrowser.IsAdvancedSearchAvailable; }
            set { m_entityBrowser.IsAdvancedSearchAvailable = value; }
        }

        /// <summary>
        /// Gets whether this filter can expand to fill the space alloted to it.
        /// </summary>
        public override bool IsStretchable
        {
            // Always true for this filter.
            get { return true; }
        }

        #endregion Public Properties

        #region Public Constructors

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityFilter"/> class.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        public EntityFilter()
        {
            this.InitializeComponent();
            // These are constructor defaults. A later SetParameters call can change IsCheckable
            // through a config type or a Flags argument.
            m_entityBrowser.Browser.IsCheckable = true;
            m_entityBrowser.Browser.IsDragAllowed = true;
            // Each of these three subscriptions is removed again in Dispose.
            m_entityBrowser.SelectionChanged += OnEntityBrowserSelectionChanged;
            m_entityBrowser.CheckedItemsChanged += OnEntityBrowserCheckedItemsChanged;
            m_entityBrowser.Refreshed += OnEntityBrowserRefreshed;
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The browser is disposed and set to null only on a managed dispose. Of the handlers,
            // only OnEntityBrowserSelectionChanged checks it for null, so the other members must
            // not run afterwards.
            if (disposing && m_entityBrowser != null)
            {
                // Event handlers
                m_entityBrowser.SelectionChanged -= OnEntityBrowserSelectionChanged;
                m_entityBrowser.CheckedItemsChanged -= OnEntityBrowserCheckedItemsChanged;
                m_entityBrowser.Refreshed -= OnEntityBrowserRefreshed;
                m_entityBrowser.Dispose();
                m_entityBrowser = null;
            }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Callback to override in derived class for when expansion state changes.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        protected override void OnIsExpandedChanged()
        {
            // Only the expanding direction is handled. Collapsing the filter does not hide the
            // browser here.
            if (IsExpanded)
            {
                // Make sure the browser is visible.
                m_entityBrowser.Visibility = Visibility.Visible;
            }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Call base then Update the summary.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            // The base handling runs first, so the summary is rebuilt from the Value that is
            // already set.
            UpdateSummary();
        }

        #endregion Protected Methods

        #region Private Methods

        // ================================================================================
        // Event handlers
        // ================================================================================
        private void OnEntityBrowserCheckedItemsChanged(object sender, EventArgs e)
        {
            // In checkable mode this is the path by which the checked entities reach Value.
            RefreshValue();
        }

        private void OnEntityBrowserRefreshed(object sender, EventArgs e)
        {
            // The flag is set before RefreshValue so that this call actually builds a criteria.
            // ValidateState and UpdateWarnings then run in that order, and ValidateState reads the
            // Value that RefreshValue has just set.
            _browserRefreshed = true;
            RefreshValue();
            ValidateState();
            UpdateWarnings();
        }

        private void OnEntityBrowserSelectionChanged(object sender, EventArgs e)
        {
            // Keep the selection mode and the group criteria in synch. Only relevant when you can't multi-check.
            if (m_entityBrowser != null && !m_entityBrowser.Browser.IsCheckable)
            {
                // When items are not checkable, RefreshValue takes SelectedEntities, so a
                // selection change must rebuild the value. In checkable mode CheckedItemsChanged
                // covers this instead.
                RefreshValue();
            }
        }

        /// <summary>
        /// Returns null when the browser is null, when its provider is not an
        /// EntityBrowserLogicalView, or when the checked sub-system count is within the limit.
        /// Otherwise it returns a localized message formatted with the count first and the limit
        /// second.
        /// </summary>
        public static string GetMaxSystemsLimitReachedWarning(EntityBrowser entityBrowser)
        {
            if (entityBrowser == null)
            {
                return null;
            }
            // Any exception thrown while reading the reporting setting is caught, which leaves
            // this fallback of 100 in place.
            int maxSystemsAllowed = 100; //default value
            try
            {
                maxSystemsAllowed = (int)ApplicationSettings.Reporting.Settings.MaxSystemsWarning;//Will Fail if user doesn't have permission
            }
            catch
            {
            }

            var provider = entityBrowser.Provider as EntityBrowserLogicalView;
            if (provider != null)
            {
                var checkedItems = provider.GetCheckedSubSystems();

                // The comparison is strict. With a limit of 100, checking 100 sub-systems gives no
                // warning, while 101 does.
                if (checkedItems != null && checkedItems.Count > maxSystemsAllowed)
                {
                    string format = TLanguage.GetString(5872);
                    return string.Format(format, checkedItems.Count, maxSystemsAllowed);
                }
            }
            return null;
        }

        #endregion Private Methods

        #region Public Methods

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Automatically determines whether the control is in read-only or multiple selection mode.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        public void AutoDetermineMode()
        {
            // Delegates entirely to the browser; the filter keeps no mode state of its own.
            m_entityBrowser.AutoDetermineMode();
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Initialize this filter with workspace
        /// </summary>
        /// <param name="workspace">The workspace where this report lives in</param>
        /// ----------------------------------------------------------------------------------------------------
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);
            // The base initialization runs before the browser receives the same workspace.
            m_entityBrowser.Initialize(workspace);
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Reset the filter.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        public override void Reset()
        {
            // The browser is reset before Value is cleared, so both end up empty.
            m_entityBrowser.Browser.Reset();
            Value = null;
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Configure the filter using the parameters.
        /// </summary>
        /// <param name="objParams">The configuration parameters.</param>
        /// ----------------------------------------------------------------------------------------------------
        public override void SetParameters(params Object[] objParams)
        {
            // A null array throws here. An empty array takes the else branch below, which offers
            // every entity type that is both displayed and queryable.
            if (objParams == null)
                throw new ArgumentNullException();

            // Entity types are collected into these two collections and applied to the browser
            // only after the loop. Flags, config and provider settings, on the other hand, are
            // applied immediately as each argument is met.
            var entityTypes = new EntityTypeCollection();
            var excludedEntityTypes = new EntityTypeCollection();

            var count = objParams.Length;

            if (count > 0)
            {
                // Arguments are handled in order, so a later argument overrides an earlier one.
                // For example, a Flags value placed after a config type resets IsCheckable, and a
                // second config type overwrites the first one's properties.
                for (var i = 0; i < count; i++)
                {
                    // A Type argument is used only if it derives from EntityFilterConfig or
                    // EntityBrowserProvider; any other Type is ignored. IsSubclassOf returns false
                    // for the base type itself.
                    if (objParams[i] is Type)
                    {
                        var type = (Type)objParams[i];
                        if (type.IsSubclassOf(typeof(EntityFilterConfig)))
                        {
                            // Use the EntityFilterConfig object to set the control.
                            var entityFilterConfig = (EntityFilterConfig)Activator.CreateInstance(type);
                            
                            // Set properties
                            m_entityBrowser.Browser.AutoCheckParent = entityFilterConfig.AutoCheckParent;
                            // A config subclass needs a public parameterless constructor for
                            // Activator.CreateInstance to succeed. Its virtual defaults are
                            // Extended selection, checkable items and auto-check of the parent.
                            m_entityBrowser.Browser.SelectionMode = entityFilterConfig.SelectionMode;
                            m_entityBrowser.Browser.IsCheckable = entityFilterConfig.IsCheckable;

                            // When the config's BrowserViewType is null, the current provider is
                            // kept.
                            if (entityFilterConfig.BrowserViewType != null)
                                m_entityBrowser.OverrideProvider(entityFilterConfig.BrowserViewType);

                            // Add specific view types
                            if (entityFilterConfig.SpecificBrowserViewTypes != null)
                            {
                                foreach (var map in entityFilterConfig.SpecificBrowserViewTypes)
                                {
                                    m_entityBrowser.OverrideProvider(map.Key, map.Value);
                                }
                            }

                            // Add specific selectable entity types
                            if (entityFilterConfig.SpecificSelectableEntityTypes != null)
                            {
                                foreach (var map in entityFilterConfig.SpecificSelectableEntityTypes)
                                {
                                    m_entityBrowser.OverrideSelectableEntityTypes(map.Key, map.Value);
                                }
                            }

                            if (entityFilterConfig.ExcludedEntities != null)
                            {
                                // Added to whatever the browser already holds. Nothing is cleared
                                // first, so several config types accumulate their excluded
                                // entities.
                                m_entityBrowser.ExcludedEntities.AddRange(entityFilterConfig.ExcludedEntities);
                            }

                            if (entityFilterConfig.RoleTypes != null)
                            {
                                // The base config returns a new empty list, so this AddRange runs
                                // but adds nothing unless a subclass overrides RoleTypes.
                                m_entityBrowser.RoleTypes.AddRange(entityFilterConfig.RoleTypes);
                            }

                            m_entityBrowser.Browser.AllowSynchronizedEntities = entityFilterConfig.AllowSynchronizedEntities;
                            m_entityBrowser.Browser.AreOfflineEntitiesShown = entityFilterConfig.AreOfflineEntitiesShown;

                            // Each config type is kept only if the feature manager reports it as
                            // available, and it brings its byte list along as an array.
                            var types = entityFilterConfig.EntityTypes;
                            if (types != null)
                            {
                                foreach (EntityType entityType in types)
                                {
                                    if (FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(entityType))
                                    {
                                        entityTypes.Add(entityType, types[entityType].ToArray());
                                    }
                                }
                            }
                            
                            var excludedTypes = entityFilterConfig.ExcludedEntityTypes;
                            if (excludedTypes != null)
                            {
                                excludedEntityTypes.AddRange(excludedTypes);
                            }

                            if (entityFilterConfig.SelectableEntityTypes != null)
                            {
                                // The defaults are cleared only when the config supplies a list. A
                                // non-null but empty list leaves the browser with no selectable
                                // types.
                                m_entityBrowser.SelectableEntityTypes.Clear(); // Clear default selectable entity types
                                foreach (var selectableEntityType in entityFilterConfig.SelectableEntityTypes)
                                {
                                    if (FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(selectableEntityType))
                                    {
                                        m_entityBrowser.SelectableEntityTypes.Add(selectableEntityType);
                                    }
                                }
                            }
                        }
                        else if (type.IsSubclassOf(typeof(EntityBrowserProvider)))
                        {
                            // Entity browser defaults to single selection, set to multi-select by default.
                            m_entityBrowser.Browser.SelectionMode = SelectionMode.Extended;

                            // A provider type alone also switches the browser to Extended
                            // selection before the provider is replaced.
                            m_entityBrowser.OverrideProvider(type);
                        }
                    }
                    else if (objParams[i] is EntityType)
                    {
                        // A bare EntityType argument carries no byte data, so it is added with an
                        // empty array.
                        entityTypes.Add((EntityType)objParams[i], Array.Empty<byte>());
                    }
                    else if (objParams[i] is Flags)
                    {
                        var flags = (Flags)objParams[i];
                        // Each of the three bits both sets and clears its property. A Flags value
                        // without IsCheckable, for example AutoCheckParent alone (2), turns
                        // checking off, even though the constructor had turned it on.
                        m_entityBrowser.Browser.AreOfflineEntitiesShown = (flags & Flags.AreOfflineEntitiesShown) == Flags.AreOfflineEntitiesShown;
                        m_entityBrowser.Browser.AutoCheckParent = (flags & Flags.AutoCheckParent) == Flags.AutoCheckParent;
                        m_entityBrowser.Browser.IsCheckable = (flags & Flags.IsCheckable) == Flags.IsCheckable;
                    }
                    else if(objParams[i] is WarningMode)
                    {
                        _warningMode = (WarningMode)objParams[i];
                    }
                }
            }
            else
            {
                // No parameter, show all entities.
                foreach (EntityType entityType in Enum.GetValues(typeof(EntityType)))
                {
                    // With no arguments, every EntityType enum value is tested against its global
                    // definition.
                    var entityDef = GlobalTypes.GetEntityDefinition(entityType);
                    if (entityDef.IsDisplayed && entityDef.IsQueryable)
                    {
                        entityTypes.Add(entityType, Array.Empty<byte>());
                    }
                }
            }

            // The browser's types are replaced only if something was collected. Otherwise the
            // types already set, for instance through the EntityTypes property, are kept.
            if (entityTypes.Count > 0)
            {
                m_entityBrowser.EntityTypes.Clear();

                // With a proxy, each collected type must also pass the security manager's
                // IsEntityTypeDisplayed check; without a proxy, all collected types are copied
                // without that check.
                if (Proxy != null)
                {
                    foreach (var bo in entityTypes)
                    {
                        if (Proxy.SecurityManager.IsEntityTypeDisplayed(bo))
                        {
                            m_entityBrowser.EntityTypes.Add(bo, entityTypes[bo].ToArray());
                        }
                    }
                }
                else
                {
                    // Not having a proxy is not very nice but can happen in the Designer.
                    m_entityBrowser.EntityTypes.AddRange(entityTypes);
                }
            }

            if (excludedEntityTypes.Count > 0)
            {
                // Exclusions are applied after the additions, so an excluded type is removed even
                // when a config type or a bare argument added it.
                m_entityBrowser.EntityTypes.RemoveRange(excludedEntityTypes);
            }

            // See if all our entity types can support a hierarchical view
            var supportsHierarchicalViews = true;
            // Hierarchical views are enabled only if every browser type is hierarchical. The first
            // type that is not stops the loop, and an empty type collection leaves the flag true.
            foreach (EntityType entityType in m_entityBrowser.EntityTypes)
            {
                var hierarchicalEntityTypes = GlobalTypes.HierarchichalEntityTypes;
                var hierarchicalEntityType = hierarchicalEntityTypes;
                if (!hierarchicalEntityType.Contains(entityType))
                {
                    supportsHierarchicalViews = false;
                    break;
                }
            }
            m_entityBrowser.SupportsHierarchicalViews = supportsHierarchicalViews;
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes the value from the selected entities.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        protected override void InitializeValue()
        {
            // The result becomes IsStateValid: it is true only when Value is an EntityCriteria
            // with at least one included entity that the entity manager can resolve.
            var atLeastOneEntityIsValid = false;

            if (Value is EntityCriteria)
            {
                // The copy constructor duplicates the lists, so the browser receives its own
                // copies rather than the lists held by Value.
                var criteria = new EntityCriteria((EntityCriteria)Value);

                var entityGuids = criteria.IncludedEntities;
                var excludedEntitiesGuids = criteria.ExcludedEntities;

                // The search stops at the first resolvable included entity. Excluded entities are
                // not checked at all.
                if (entityGuids != null && entityGuids.Count > 0)
                {
                    foreach (Guid entityGuid in entityGuids)
                    {
                        var entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
                        if (entity != null )
                        {
                            atLeastOneEntityIsValid = true;
                            break;
                        }
                    }
                }

                if (atLeastOneEntityIsValid)
                {
                    // The browser is updated only when the criteria is valid. Otherwise its
                    // current checks are left untouched.
                    m_entityBrowser.IncludedCheckedEntities = entityGuids;
                    m_entityBrowser.ExcludedCheckedEntities = excludedEntitiesGuids;
                }
            }
            IsStateValid = atLeastOneEntityIsValid;

            UpdateSummary();
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Refreshes the Value with the selected entities.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        protected override void RefreshValue()
        {
            // Call base method to let derived class snapshot any values they need before we update the actual state of the filter.
            base.RefreshValue();

            // Do no refresh criteria if EntityBrowser has no been refreshed
            if (_browserRefreshed)
            {
                // A fresh criteria is built on every call; its constructor starts with two empty
                // lists and no expansion.
                var criteria = new EntityCriteria();

                if (m_entityBrowser.Browser.IsCheckable)
                {
                    // In checkable mode both the checked and the excluded items are copied. In the
                    // other branch ExcludedEntities stays as the empty list created by the
                    // constructor.
                    criteria.IncludedEntities = new List<Guid>(m_entityBrowser.Browser.CheckedItems);
                    criteria.ExcludedEntities = new List<Guid>(m_entityBrowser.Browser.ExcludedCheckedItems);
                }
                else
                {
                    criteria.IncludedEntities = new List<Guid>(m_entityBrowser.SelectedEntities);
                }

                // The expansion flag is taken from the browser here.
                // EntityCriteria.InitializeFromFields sets it instead from whether the entity type
                // is hierarchical.
                criteria.RequiresExpansion = m_entityBrowser.Browser.RequiresExpansion;

                // Equals compares the expansion flag, the list counts, and membership regardless
                // of order. For example, included [A, B] equals [B, A], so Value is not
                // reassigned. Equals returns false when Value is not an EntityCriteria, so the
                // first refresh always assigns.
                if (!criteria.Equals(Value as EntityCriteria))
                {
                    Value = criteria;
                }
            }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Updates the warnings list.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        protected override void UpdateWarnings()
        {
            // The list is rebuilt from scratch on every call, so no old warning survives.
            Warnings.Clear();
            // If we are in logical view and we have checked too many sub systems
            if (IsApplied && m_entityBrowser.Browser.ViewType == typeof(EntityBrowserLogicalView))
            {
                // The warning is added only while the filter is applied and the browser is in the
                // logical view.
                string maxSystemsLimitReachedWarning = GetMaxSystemsLimitReachedWarning(m_entityBrowser.Browser);
                if (!string.IsNullOrEmpty(maxSystemsLimitReachedWarning))
                {
                    Warnings.Add(new Warning(Title, maxSystemsLimitReachedWarning, true, _warningMode));
                }
                                                         
            }

            
            // A warning is raised either when the filter is not applied, or when System
            // configuration is checked with no exclusions and the browser has more than one
            // entity. For example, EntityCount 3 gives the warning, and EntityCount 1 does not.
            if (!IsApplied ||
                (m_entityBrowser.Browser.CheckedItems.Contains(Guids.SystemConfiguration) && 
                m_entityBrowser.Browser.ExcludedCheckedItems.Count == 0 &&
                m_entityBrowser.Browser.EntityCount > 1)) //Only capture if user checked system and has more than one system available
            {
                Warnings.Add(new Warning(Title, TLanguage.GetString(9298), _warningMode));
            }

            if (IsApplied)
            {
                // If no entities are selected, add a warning
                if (m_entityBrowser.Browser.IsCheckable
                        ? m_entityBrowser.Browser.CheckedItems.Count == 0
                        : m_entityBrowser.SelectedEntities.Count == 0)
                {
                    Warnings.Add(new Warning(Title, TLanguage.GetString(845), _warningMode));
                }
            }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Determine whether the state of the control is valid.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        protected override void ValidateState()
        {
            // A null criteria or a null included list is invalid. A list holding only Guid.Empty
            // is invalid, as is an empty list; any other non-empty list is valid.
            var criteria = Value as EntityCriteria;

            if (criteria != null && criteria.IncludedEntities != null)
            {
                // If the user chooses all entities then there is nothing to validate
                if (criteria.IncludedEntities.Count == 1 && criteria.IncludedEntities[0] == Guid.Empty)
                {
                    IsStateValid = false;
                    return;
                }

                // Only the single-Guid.Empty case is rejected above. For example, [Guid.Empty, X]
                // has a count of 2 and is valid.
                if (criteria.IncludedEntities.Count > 0)
                {
                    IsStateValid = true;
                    return;
                }

                if (criteria.IncludedEntities.Count == 0)
                {
                    IsStateValid = false;
                    return;
                }
            }
            else
            {
                IsStateValid = false;
            }
        }

        protected override void RefreshIsEmpty()
        {
            var criteria = Value as EntityCriteria;

            if (criteria != null)
            {
                // Guid.Empty entries do not count as entities here. For example, [Guid.Empty,
                // Guid.Empty] has a count of 2 but is still empty.
                var atLeastOneValidEnity =
                    criteria.IncludedEntities.Any(includedEntity => Guid.Empty != includedEntity);

                IsEmpty = criteria.IncludedEntities.Count == 0 || !atLeastOneValidEnity;
            }
            else
            {
                IsEmpty = true;
            }
        }

        /// ----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Updates the summary.
        /// </summary>
        /// ----------------------------------------------------------------------------------------------------
        protected override void UpdateSummary()
        {
            var criteria = Value as EntityCriteria;

            // Only the first included entry is tested for Guid.Empty. A filter that is not applied
            // also gets the default localized short summary and no full summary.
            if (criteria == null || criteria.IncludedEntities == null || criteria.IncludedEntities.Count == 0 ||
                !IsApplied || criteria.IncludedEntities[0].Equals(Guid.Empty))
            {
                Summary = null;
                ShortSummary = TLanguage.GetString(5712);
            }
            else if (criteria.IncludedEntities.Count == 1)
            {
                // This branch needs a non-null Proxy. An entity that cannot be resolved produces
                // null for both summaries.
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(criteria.IncludedEntities[0]);

                Summary = entity == null ? null : entity.Name;
                ShortSummary = Summary;
            }
            else
            {
                // With several entities, the count fills a localized format. For example, 4
                // included entities format it with 4, and the short summary is the same text.
                Summary = string.Format(TLanguage.GetString(1811), criteria.IncludedEntities.Count);
                ShortSummary = Summary;
            }
        }

        #endregion Private Methods
    }
}
