/*
 * Puts a macro pin on the map that runs its macro from a play button, optionally with a stored
 * execution context. The two dependency properties, ExecutionContext and UseExecutionContext, are
 * copied from the MOMacro in the constructor and in OnInvalidated, written back in FillMapObject,
 * and shown in the tooltip by their change callbacks. Initialize loads the macro entity and
 * subscribes to visibility changes; Dispose removes that subscription. A single click selects the
 * pin and shows the play button, which is built once and reused. Entity updates refresh the icon
 * on the dispatcher when the custom icon changes.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Sentinel.Common.Interfaces.Services;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Macro;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Button = System.Windows.Controls.Button;
using MacroExecutionContext = Lantedor.Sentinel.Common.XmlBusinessObjects.Macro.ExecutionContext;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Items
{
    /// <summary>
    /// The layer guid here is the same one LayerId returns. The pin needs both the maps feature and
    /// the macros feature, the same two that EnsureContentBuilt checks before it builds the play
    /// button.
    /// </summary>
    [MapLayer("{E337F8DF-9C89-4295-950C-FDBB09E38983}", (int)MapCaptions.CaptionMacros, MapScales.Global)]
    [FeatureAvailability(FeatureId.LicensedFeatureEntityMaps, FeatureId.LicensedFeatureFunctionMacros)]
    public class Macro : EntityMapItem
    {
        
        #region Attributes
        /// <summary>
        /// Created in OnApplyTemplate, so it stays null until the template is applied;
        /// RefreshToolTip does nothing before then.
        /// </summary>
        private MacroContextPresenter m_macroToolTip;
        /// <summary>
        /// A string property that defaults to null. Each change calls RefreshToolTip through
        /// OnExecutionContextPropertyChanged. OnPlayButtonClicked deserializes the value only when
        /// UseExecutionContext is true.
        /// </summary>
        public static readonly DependencyProperty ExecutionContextProperty =
            DependencyProperty.Register("ExecutionContext", typeof(string), typeof(Macro),
            new PropertyMetadata(null, OnExecutionContextPropertyChanged));

        /// <summary>
        /// Defaults to false, so the macro runs plainly unless this is set. A change refreshes the
        /// tooltip the same way ExecutionContext does.
        /// </summary>
        public static readonly DependencyProperty UseExecutionContextProperty =
            DependencyProperty.Register("UseExecutionContext", typeof(bool), typeof(Macro),
            new PropertyMetadata(false, OnUseExecutionContextPropertyChanged));
        /// <summary>
        /// The play button, built lazily by EnsureContentBuilt. It stays null in designer mode or
        /// when either licensed feature is unavailable, and then nothing is displayed on click.
        /// </summary>
        private FrameworkElement m_popupContent;
        /// <summary>
        /// Set in Initialize, when a workspace is given, and again when the entity id changes.
        /// While it is null, IsUpdateRequired adds no icon check and Update stops after the base call.
        /// </summary>
        private IBOMacro m_boMacro;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the data that will be sent to the macro entity with the 
        /// command.
        /// </summary>
        public string ExecutionContext
        {
            get { return (string)GetValue(ExecutionContextProperty); }
            set { SetValue(ExecutionContextProperty, value); }
        }

        /// <summary>
        /// Returns the map's layer id of this item.
        /// </summary>
        public override Guid LayerId
        {
            get
            {
                // Builds a new Guid on each read from the same string as the MapLayer attribute,
                // so the two must be kept identical.
                return new Guid("{E337F8DF-9C89-4295-950C-FDBB09E38983}");
            }
        }


        /// <summary>
        /// Gets the supported entity type of this tile.
        /// </summary>
        public override IList<EntityType> SupportedEntityTypes
        {
            get
            {
                return new List<EntityType>
                {
                  EntityType.MacroUnit 
                };
            }
        }

        /// <summary>
        /// Gets the item type unique guid.
        /// </summary>
        public override Guid Type
        {
            get
            {
                return EntityTypeId.Macro;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the execution context is sent to the macro entity
        /// with the command.
        /// </summary>
        public bool UseExecutionContext
        {
            get { return (bool)GetValue(UseExecutionContextProperty); }
            set { SetValue(UseExecutionContextProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance supports hide events.
        /// </summary>
        /// <value>
        /// <c>true</c> is this instance supports hide events; otherwise, <c>false</c>.
        /// </value>
        protected override bool SupportHideEvents
        {
            get
            {
                // The pin opts out of hide events, whatever the base class would default to.
                return false;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Macro"/> class.
        /// </summary>
        public Macro()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Macro"/> class.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        public Macro(Guid entityId)
            : base(entityId)
        {
        }

        /// <summary>
        /// Static initializer that override the default style key. This is how we linked the style details
        /// to the current type.
        /// </summary>
        static Macro()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Macro), new FrameworkPropertyMetadata(typeof(Macro)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Macro"/> class.
        /// </summary>
        /// <param name="macro">The macro.</param>
        public Macro(MOMacro macro)
            : base(macro)
        {
            // Assigning the dependency properties fires their change callbacks, but the tooltip
            // does not exist yet, so RefreshToolTip is a no-op here. OnApplyTemplate pushes the
            // values later.
            if (macro != null)
            {
                ExecutionContext = macro.ExecutionContext;
                UseExecutionContext = macro.UseExecutionContext;
            }
        }
        #endregion

        /// <summary>
        /// Permet de disposer des resources non managé.
        /// </summary>
        /// <param name="disposing">Indique si on est entrain de disposer ou en train de finaliser.</param>
        protected override void Dispose(bool disposing)
        {
            // Removes the handler that Initialize attached, so a disposed pin no longer reacts to
            // visibility changes.
            base.Dispose(disposing);

            if (disposing)
            {
                IsVisibleChanged -= OnIsVisibleChanged;
            }
        }

        /// <summary>
        /// Permet d'appliquer le style a ce composant.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // An icon that is already set, such as a custom icon applied by Update, is kept; only
            // an empty icon falls back to the template's MacroImage resource.
            if (Icon == null)
            {
                Icon = this.Template.Resources["MacroImage"] as BitmapSource;
            }
            EllipseSelection = Template.FindName("PART_Ellipse", this) as Ellipse;
            // A new presenter is made each time the template is applied, and RefreshToolTip then
            // fills it with the current property values.
            m_macroToolTip = new MacroContextPresenter(Proxy, EntityId);
            ToolTip = m_macroToolTip;

            RefreshToolTip();
        }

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
                m_boMacro = workspace.Proxy.EntityManager.GetEntity<IBOMacro>(EntityId);
            }

            // Paired with the removal in Dispose. If Initialize runs more than once, the handler
            // is attached once per call.
            IsVisibleChanged += OnIsVisibleChanged;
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

            // Only an update for this pin's own macro entity is checked. It is required when the
            // entity's custom icon differs from the cached m_customIconId: for example, cached
            // Guid.Empty and entity icon G gives true, then Update stores G and the same update
            // gives false afterwards.
            if ((update.EntityGuid == m_entityId) &&
                (update.EntityType == EntityType.MacroUnit))
            {
                if (m_boMacro != null && m_boMacro.CustomIcon != m_customIconId)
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

            if (m_boMacro == null)
            {
                return;
            }

            // The entity is checked again inside the delegate because it runs later, when the
            // dispatcher processes it.
            Action updateAction = delegate
            {
                if (m_boMacro == null)
                {
                    return ;
                }

                // Caching the icon id here is what makes IsUpdateRequired stop reporting the same
                // icon change.
                m_customIconId = m_boMacro.CustomIcon;
                if (m_customIconId != Guid.Empty)
                {
                    // A non-empty custom icon loads the entity's large image with that icon id.
                    // Guid.Empty restores the template's default MacroImage.
                    Icon = EntityImage.GetLargeImage(Proxy, m_entityId, false, false, m_customIconId);
                }
                else
                {
                    Icon = this.Template.Resources["MacroImage"] as BitmapSource;
                }
            };

            // Queued asynchronously on the element's dispatcher rather than run inline, so the
            // icon is assigned on the thread that owns the element.
            Dispatcher.BeginInvoke(updateAction);
        }

        /// <summary>
        /// Creates an instance of a specific internal map object (holding only data)
        /// </summary>
        /// <returns>IMapObject</returns>
        protected override IMapObject CreateMapObject()
        {
            return new MOMacro();
        }

        protected override void OnEntityIdChanged()
        {
            base.OnEntityIdChanged();

            m_boMacro = Proxy?.EntityManager.GetEntity<IBOMacro>(EntityId);
        }

        private void EnsureContentBuilt()
        {
            // The button is built at most once. Later calls return at once because m_popupContent
            // is no longer null.
            if (m_popupContent == null &&
                !IsInDesignerMode &&
                FeatureAvailabilityManager.Instance.IsAvailable(FeatureId.LicensedFeatureFunctionMacros) &&
                FeatureAvailabilityManager.Instance.IsAvailable(FeatureId.LicensedFeatureEntityMaps))
            {
                var playButton = new Button();
                playButton.Content = new Image() { Source = ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.MediumImage.Play) };
                playButton.Style = Application.Current.FindResource("FlatButton") as Style;
                playButton.Background = Application.Current.FindResource("DefaultTaskBackground") as System.Windows.Media.SolidColorBrush;
                // This subscription is what links the popup to macro execution in
                // OnPlayButtonClicked.
                playButton.Click += OnPlayButtonClicked;
                m_popupContent = playButton;
            }
        }


        /// <summary>
        /// Shows the play button without a click. It does nothing without a map host or when the
        /// button could not be built.
        /// </summary>
        public void ShowContent()
        {
            if (MapHost != null)
            {
                EnsureContentBuilt();
                if (m_popupContent != null)
                {
                    MapHost.DisplayContent(this, m_popupContent);
                }
            }
        }
        #endregion

        /// <summary>
        /// Fills the map object with the properties of this shape
        /// </summary>
        /// <param name="obj">The obj.</param>
        protected override void FillMapObject(IMapObject obj)
        {
            // The counterpart of OnInvalidated: it writes the two execution settings into an
            // MOMacro. Other map object types only get the base fields.
            base.FillMapObject(obj);
            var mobject = obj as MOMacro;
            if (mobject != null)
            {
                mobject.ExecutionContext = ExecutionContext;
                mobject.UseExecutionContext = UseExecutionContext;
            }
        }

        /// <summary>
        /// Handles single clicks.
        /// </summary>
        /// <returns></returns>
        protected override bool HandleSingleClick()
        {
            // Selection is asked for first, then IsSelected decides the branch. Newly selected,
            // the pin shows the play button, and it reports the click handled only if the button
            // exists. Not selected, it hides its notification and always reports the click
            // handled. Without a map host it returns false.
            bool handled = false;
            if (MapHost != null)
            {
                MapHost.SelectItem(this);
                if (IsSelected)
                {
                    EnsureContentBuilt();
                    if (m_popupContent != null)
                    {
                        MapHost.DisplayContent(this, m_popupContent);
                        handled = true;
                    }
                }
                else
                {
                    MapHost.HideNotification(this);
                    //handled == true to prevent the click to bubble up and deselect the new map object that has been selected
                    handled = true;
                }
            }

            return handled;
        }

        protected override void OnInvalidated(MapObjectValidFlags flags, bool isLocalUpdate)
        {
            base.OnInvalidated(flags, isLocalUpdate);
            // UseExecutionContext is always copied, but ExecutionContext only when the map
            // object's value is non-null and different. A null in the map object therefore never
            // clears it: current "A" with incoming null stays "A", while incoming "B" replaces it.
            if (MapObject is MOMacro)
            {
                MOMacro mobject = MapObject as MOMacro;
                UseExecutionContext = mobject.UseExecutionContext;
                if (mobject.ExecutionContext != null &&
                    !mobject.ExecutionContext.Equals(ExecutionContext))
                {
                    ExecutionContext = mobject.ExecutionContext;
                }
            }

        }


        private void RefreshToolTip()
        {
            if (m_macroToolTip != null)
            {
                // Passes both values on each call, so either property changing refreshes the whole
                // tooltip.
                m_macroToolTip.DisplayData(UseExecutionContext, ExecutionContext);
            }
        }

        protected override bool Display()
        {
            // Always true, so this pin is always displayed.
            return true;
        }

        private static void OnExecutionContextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var macroPin = d as Macro;
            if (macroPin != null)
            {
                macroPin.RefreshToolTip();
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Hides the popup once the pin becomes invisible, but only if the popup has been
            // built.
            if (!IsVisible && m_popupContent != null)
            {
                HideNotification();
            }
        }

        private void OnPlayButtonClicked(object sender, RoutedEventArgs e)
        {
            // The popup is hidden and single-click handling runs again before the macro starts.
            // Nothing executes unless Proxy is a TDSProxy and the macro entity is found by a fresh
            // lookup.
            HideNotification();
            HandleSingleClick();
            var proxy = Proxy as TDSProxy;
            if (proxy != null)
            {
                Guid macroGuid = EntityId;
                var macro = Proxy.EntityManager.GetEntity<IBOMacro>(macroGuid);

                if (macro != null)
                {
                    // True means the context-based execution was started, so the plain
                    // MacroManager execution below is skipped. That path needs a non-null
                    // ExecutionContext, UseExecutionContext set, and a non-null result from
                    // Deserialize. Otherwise, for example with UseExecutionContext false, the
                    // macro runs without context.
                    bool useNormalMacroExecution = false;
                    if (ExecutionContext != null)
                    {
                        if (UseExecutionContext)
                        {
                            MacroExecutionContext executionContext = MacroExecutionContext.Deserialize(ExecutionContext);
                            if (executionContext != null)
                            {
                                //Execute the macro editor way and pass the execution context
                                proxy.WFMacro.BeginExecuteMacro(macroGuid, executionContext);
                                useNormalMacroExecution = true;
                            }
                        }
                    }

                    if (!useNormalMacroExecution)
                    {
                        Proxy.MacroManager.BeginExecuteMacro(macroGuid);
                    }
                }
            }
        }

        private static void OnUseExecutionContextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var macroPin = d as Macro;
            if (macroPin != null)
            {
                macroPin.RefreshToolTip();
            }
        }
    }
}
