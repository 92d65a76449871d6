/*
 * Shows an editable text label on the map and keeps it in two-way sync with its stored MOText: the
 * MOText constructor and OnInvalidated copy style, text, state colors and link into the control,
 * and FillMapObject copies them back. Initialize, OnEntityIdChanged, Update and OnInvalidated all
 * end in UpdateState, which recolors the background from the linked entity's state. Initialize and
 * OnEntityIdChanged also refresh m_linkedEntities, which SupportsEvent reads. In designer mode, a
 * press, a double-click or F2 turns on IsInEditMode and focuses the template's PART_TextBox, and
 * losing focus turns it off again. Outside designer mode, hovering, clicking and right-clicking a
 * linked item show notifications, tiles and a context menu through MapHost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Utils;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Maps.Items
{
    /// <summary>
    /// Map item displaying a text.
    /// </summary>
    public class TextItem : LinksItem
    {
        #region Fields

        /// <summary>
        /// Identify the <see cref="IsInEditMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty =
            DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(TextItem));

        /// <summary>
        /// Identify the <see cref="IsShadowDisplayed"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsShadowDisplayedProperty =
            DependencyProperty.Register("IsShadowDisplayed", typeof(bool), typeof(TextItem), new PropertyMetadata(true));

        /// <summary>
        /// Identify the <see cref="TextAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextItem));

        /// <summary>
        /// Identify the <see cref="TextDecorations"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsProperty =
            DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(TextItem));

        /// <summary>
        /// Identify the <see cref="Text"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TextItem), new PropertyMetadata(TLanguage.GetString(2223)));

        /// <summary>
        /// Set in OnApplyTemplate from PART_TextBox. Its text, focus and visibility events raise
        /// TextChanged and control leaving edit mode.
        /// </summary>
        private TextBox m_textBox;

        /// <summary>
        /// Set from PART_TextBlock. It receives F2 to start editing, and its IsMouseOver decides
        /// whether losing focus ends editing.
        /// </summary>
        private TextBlock m_textBlock;

        /// <summary>
        /// Entities linked to this text
        /// </summary>
        protected List<Guid> m_linkedEntities;

        /// <summary>
        /// Indicates if this text was newly created.
        /// </summary>
        private bool m_newlyCreated;

        /// <summary>
        /// Keeps track of whether we displayed a mouse enter notification.
        /// </summary>
        private bool m_hasMouseEnterNotification;

        #endregion

        #region Properties

        /// <summary>
        /// Determine if the text is editable
        /// </summary>
        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        /// <summary>
        /// Determines if the shadow should be shown
        /// </summary>
        public bool IsShadowDisplayed
        {
            get { return (bool)GetValue(IsShadowDisplayedProperty); }
            set { SetValue(IsShadowDisplayedProperty, value); }
        }

        /// <inheritdoc />
        public override IList<EntityType> SupportedEntityTypes => new List<EntityType>
        {
            EntityType.Device,
            EntityType.Entity,
            EntityType.Relay,
            EntityType.Role
        };

        /// <summary>
        /// Gets the linked entities.
        /// </summary>
        public override IList<Guid> LinkedEntities
        {
            // Stays null until UpdateLinkedEntities first resolves a linked entity.
            get { return m_linkedEntities; }
        }

        /// <inheritdoc />
        public override bool SupportsIdentity => true;

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text alignment
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text decorations.
        /// </summary>
        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        /// <inheritdoc />
        public override Guid Type
        {
            get { return Common.EntityTypeId.Text; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the text is changed.
        /// </summary>
        public event EventHandler<EventArgs> TextChanged;

        #endregion

        #region Constructors

        static TextItem()
        {
            // Makes WPF look up a style keyed on TextItem rather than on the base class. That
            // style provides the template that OnApplyTemplate searches for its parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextItem), new FrameworkPropertyMetadata(typeof(TextItem)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextItem"/> class.
        /// </summary>
        public TextItem()
            : base(null)
        {
            FontSize = 20;

            // better default colors
            Foreground = Brushes.Black;
            // Protect the text item from becoming an invisible visual bug.
            Background = null;
            // OnApplyTemplate uses this flag once: it enters edit mode, focuses the box and
            // selects all the text, then clears the flag.
            m_newlyCreated = true;

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextItem"/> class.
        /// </summary>
        /// <param name="moText">The MapObject.</param>
        public TextItem(Platform.Maps.MapObjects.MOText moText)
            : base(moText)
        {
            // A null map object leaves every property at its default, including EntityId, so the
            // item starts unlinked.
            if (moText != null)
            {
                Background = moText.Background;
                BorderBrush = moText.BorderBrush;
                BorderThickness = moText.BorderThickness;
                FontFamily = moText.FontFamily;
                FontSize = moText.FontSize;
                FontStyle = moText.FontStyle;
                FontWeight = moText.FontWeight;
                Foreground = moText.Foreground;
                IsShadowDisplayed = moText.IsShadowDisplayed;
                Opacity = moText.Opacity;
                Text = moText.Text;
                TextAlignment = moText.TextAlignment;
                TextDecorations = moText.TextDecorations;
                ItemStateColors = moText.StateColors;
                // A null Link becomes Guid.Empty, which every handler below treats as having no
                // linked entity.
                EntityId = moText.Link.GetValueOrDefault();
            }
        }

        #endregion

        #region Override

        public override void Initialize(IWorkspace workspace, IMapInstance mapInstance)
        {
            base.Initialize(workspace, mapInstance);

            // Both updates run after base initialization. Each returns early without Proxy or in
            // designer mode, and the linked list is also skipped when no entity is linked.
            UpdateLinkedEntities();
            UpdateState();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // FindName returns null when the template lacks the part, so each group of handlers is
            // attached only when its part exists.
            m_textBox = Template.FindName("PART_TextBox", this) as TextBox;
            if (m_textBox != null)
            {
                m_textBox.TextChanged += OnTextboxTextChanged;
                m_textBox.LostFocus += OnTextboxLostFocus;
                m_textBox.IsVisibleChanged += OnTextBoxIsVisibleChanged;

                m_textBox.PreviewMouseDown += OnPreviewMouseDownTextBox;

                //If it's a new created text then switch the mode to edition to avoid
                //forcing user to select the text item for edition
                if (m_newlyCreated)
                {
                    // Entering edit mode with the text selected lets the designer type over the
                    // default text straight away. Clearing the flag stops later template
                    // reapplications from doing this again.
                    IsInEditMode = true;
                    m_textBox.Focus();
                    m_textBox.SelectAll();
                    m_newlyCreated = false;
                }
            }

            m_textBlock = Template.FindName("PART_TextBlock", this) as TextBlock;
            if (m_textBlock != null)
            {
                m_textBlock.PreviewKeyDown += OnPreviewKeyDownTextBlock;
            }
        }

        private void OnPreviewMouseDownTextBox(object sender, MouseButtonEventArgs e)
        {
            // In designer mode a press on the box enters edit mode and captures the mouse. It also
            // moves the caret to the clicked character; a negative index leaves the caret where it
            // was.
            if (IsInDesignerMode)
            {
                IsInEditMode = true;
                m_textBox.Focus();
                m_textBox.CaptureMouse();
                Cursor = Cursors.Arrow;

                int charIndex = m_textBox.GetCharacterIndexFromPoint(Mouse.GetPosition(m_textBox), true);
                if (charIndex >= 0)
                {
                    m_textBox.CaretIndex = charIndex;
                }
            }

            // Handling the preview event in every mode stops the matching MouseDown from routing
            // on. The box and its ancestors therefore don't process the press, and outside
            // designer mode the box never reacts to it.
            e.Handled = true;
        }

        private void OnPreviewKeyDownTextBlock(object sender, KeyEventArgs e)
        {
            // F2 on the text block is the keyboard way to start editing, and it works only in
            // designer mode.
            if ((e.Key == Key.F2) && IsInDesignerMode)
            {
                IsInEditMode = true;
                m_textBox.Focus();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Plus and minus, on both the main row and the numpad, are turned into text input
            // aimed at m_textBox and marked handled. As a result they type a character instead of
            // reaching other key handlers.
            if (e.Key == Key.OemMinus || e.Key == Key.Subtract || e.Key == Key.OemPlus || e.Key == Key.Add)
            {
                TextCompositionManager.StartComposition(new TextComposition(InputManager.Current, m_textBox, Utilities.ConvertKeyToString(e.Key)));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Forwards a property change on d to that TextItem's OnEntityIdChanged. Objects of any
        /// other type are ignored.
        /// </summary>
        private static void OnPropertyEntityIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextItem textItem = d as TextItem;
            if (textItem != null)
            {
                textItem.OnEntityIdChanged();
            }
        }

        protected override void OnEntityIdChanged()
        {
            base.OnEntityIdChanged();

            // Without MapHost, neither the monitor filter, the linked list nor the state is
            // refreshed here. Initialize computes the list and the state as well.
            if (MapHost != null)
            {
                MapHost.UpdateEntityMonitorFilter();
                UpdateLinkedEntities();
                UpdateState();
            }
        }

        #endregion

        #region Handle input

        private void UpdateLinkedEntities()
        {
            // On an early return the previous list is kept, so clearing the link does not empty
            // m_linkedEntities.
            if (Proxy == null || IsInDesignerMode || m_entityId == Guid.Empty)
            {
                return;
            }

            // SupportsEvent uses this list to accept events whose source entity or access control
            // unit is related to the linked entity.
            m_linkedEntities = MapsHelper.GetLinkedEntities(Proxy, m_entityId);
        }

        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // In designer mode, double-clicking opens the editor before the base handling runs.
            if (IsInDesignerMode)
            {
                IsInEditMode = true;
                m_textBox.Focus();
            }

            base.OnPreviewMouseDoubleClick(e);
        }

        void OnTextboxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextChanged != null && IsInDesignerMode)
            {
                TextChanged(this, new EventArgs());
            }
        }

        private void OnTextBoxIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Focusing waits until SystemIdle, after layout and rendering have settled. The
            // condition is checked again at that point, so a box hidden again or no longer in edit
            // mode is left alone.
            Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() =>
            {
                // If the textbox is now visible, focus it
                if (m_textBox != null && m_textBox.IsVisible && IsInEditMode)
                {
                    m_textBox.Focus();
                }
            }));
        }

        private void OnTextboxLostFocus(object sender, RoutedEventArgs e)
        {
            // If focus leaves while the pointer is over the text block, for example when the block
            // is clicked, edit mode stays on. Any other loss of focus ends it.
            if (!m_textBlock.IsMouseOver)
            {
                IsInEditMode = false;
            }
        }

        protected override bool HandleDoubleClick()
        {
            // A double-click runs the LinksItem single-click handling, not this class's override,
            // so no tile is shown or hidden.
            return base.HandleSingleClick();
        }

        protected override bool HandleMouseEnter()
        {
            // Only a linked item without an existing notification reacts, and it always gets the
            // hand cursor. When monitoring, it also opens a hover notification and records that it
            // did, so HandleMouseLeave removes only notifications it created.
            if (MapHost != null && EntityId != Guid.Empty && !MapHost.HasNotification(this))
            {
                Cursor = Cursors.Hand;

                if (MapHost.IsMonitoring)
                {
                    MapHost.DisplayNotification(this, EntityId, false);
                    m_hasMouseEnterNotification = true;
                    return true;
                }
            }

            return false;
        }

        protected override bool HandleMouseLeave()
        {
            //Hide the notification only if mouse enter created one.
            if (m_hasMouseEnterNotification)
            {
                // The flag and the cursor are reset even when the notification is kept. The
                // notification stays while the links box is open or an alarm notification is
                // showing for this item.
                m_hasMouseEnterNotification = false;
                Cursor = Cursors.Arrow;

                if (MapHost != null && MapHost.IsMonitoring && EntityId != Guid.Empty && !IsLinksBoxOpen && !MapHost.HasAlarmNotification(this))
                {
                    MapHost.HideNotification(this);
                    return true;
                }
            }

            return false;
        }

        protected override bool HandleSingleClick()
        {
            // Tiles are used only when the item has no links; otherwise the base result is
            // returned unchanged. IsSelected is read after the base call has run.
            var handled = base.HandleSingleClick();
            // HandleSingleClick is overridden in LinksItem since it has preference over SelectionManager regions.
            if (Links.Count == 0)
            {
                var service = Workspace.Services.Get<ITileContentBuilderService>();
                if (MapHost != null && m_entityId != Guid.Empty && service != null)
                {
                    if (IsSelected)
                    {
                        var builder = service.Build(EntityId);
                        // A null builder shows no tile and keeps the base result for handled.
                        if (builder != null)
                        {
                            MapHost.DisplayTile(this, builder, true);
                            handled = true;
                        }
                    }
                    else
                    {
                        MapHost.HideTile(this, false);
                        handled = true;
                    }
                }
            }
            return handled;
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // A menu is built on each right-click, only for a linked item and only when the
            // feature checked here is available.
            if (EntityId != Guid.Empty &&
                FeatureAvailabilityManager.Instance.IsAvailable("39889E92-6622-44E2-B08D-3D7C3FC50D03"))
            {
                // The coordinate didn't correspond to the mouse position
                var position = e.GetPosition(MapInstance as IInputElement);
                // The click position is taken relative to the map instance and converted to a map
                // coordinate, which BuildMenuItems receives together with the entity.
                var coordinate = MapInstance.PixelToCoordinate(position);

                IList<Control> commands = MapsHelper.BuildMenuItems(Workspace, MapInstance, this, EntityId, coordinate);
                if (commands.Count > 0)
                {
                    var menu = new ContextMenu();
                    foreach (var command in commands)
                    {
                        menu.Items.Add(command);
                    }
                    // Removing redundant separators can leave the menu empty. ContextMenu is
                    // replaced either way, but the menu opens and the click is handled only when
                    // items remain.
                    ContextMenuHelper.HideUselessSeparators(menu);

                    ContextMenu = menu;
                    if(menu.Items.Count > 0)
                    {
                        menu.IsOpen = true;
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Determines if the map object supports an event.
        /// </summary>
        /// <param name="fields">The event fields.</param>
        /// <returns>
        /// true if the map object supports an event; otherwise, false.
        /// </returns>
        public override bool SupportsEvent(FieldsCollection fields)
        {
            // An event matches in four cases: it involves an alarm attached to the entity, it
            // names the entity as its source, or its source entity or access control unit is in
            // m_linkedEntities. For example, if m_linkedEntities holds a unit's guid, an event
            // whose AccessControlUnitGuid is that guid returns true even when the entity itself is
            // not the source.
            if (fields == null || EntityId.Equals(Guid.Empty))
            {
                return false;
            }

            if (MapFieldsCollectionHelper.IsAttachedToAlarm(Workspace, EntityId, fields) || MapFieldsCollectionHelper.IsSourceOf(EntityId, fields))
            {
                return true;
            }

            // A missing field reads as Guid.Empty, and that check is skipped.
            Guid guid = fields.GetValueOrDefault<Guid>("SourceEntityGuid");
            if (guid != Guid.Empty && m_linkedEntities != null && m_linkedEntities.Contains(guid))
            {
                return true;
            }

            guid = fields.GetValueOrDefault<Guid>("AccessControlUnitGuid");
            if (guid != Guid.Empty && m_linkedEntities != null && m_linkedEntities.Contains(guid))
            {
                return true;
            }

            return false;
        }

        public override bool IsUpdateRequired(Synergis.Routables.Events.EventUpdateData updateData)
        {
            var result = base.IsUpdateRequired(updateData);
            // Besides the base's reasons, an update for this item's own entity is needed when its
            // name changed. Updates for other entities rely on the base result only.
            if (updateData.EntityGuid == m_entityId)
            {
                result |= updateData.ValidFlag.HasFlag(ValidFlags.EntityName);
            }
            return result;
        }

        public override void Update(Synergis.Routables.Events.EventUpdateData updateData)
        {
            // The background is recomputed from the entity state after the base has processed the
            // update.
            base.Update(updateData);
            UpdateState();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Create the map object representation of this object.
        /// </summary>
        /// <returns>The MapObject corresponding to this MapItem</returns>
        protected override IMapObject CreateMapObject()
        {
            return new Lantedor.Platform.Maps.MapObjects.MOText();
        }

        /// <summary>
        /// Fill the MapObject with all the information of this <see cref="MapItem"/>.
        /// </summary>
        /// <param name="obj">The MapObject.</param>
        protected override void FillMapObject(IMapObject obj)
        {
            base.FillMapObject(obj);

            MOText moText = obj as MOText;
            if (moText != null)
            {
                // Link is reset first, so an unlinked item stores null rather than an empty guid,
                // and no earlier link survives the fill.
                moText.Link = null;
                if (EntityId != Guid.Empty)
                {
                    moText.Link = EntityId;
                }
                // Background is copied as it is currently shown. Outside designer mode,
                // UpdateState may have set it from the entity state.
                moText.Background = Background;
                moText.BorderBrush = BorderBrush;
                moText.BorderThickness = BorderThickness;
                moText.FontFamily = FontFamily;
                moText.FontSize = FontSize;
                moText.FontStyle = FontStyle;
                moText.FontWeight = FontWeight;
                moText.Foreground = Foreground;
                moText.IsShadowDisplayed = IsShadowDisplayed;
                moText.Opacity = Opacity;
                moText.Text = Text;
                moText.TextAlignment = TextAlignment;
                moText.TextDecorations = TextDecorations;
                moText.StateColors = ItemStateColors;
            }
        }

        protected override void OnInvalidated(MapObjectValidFlags flags, bool isLocalUpdate)
        {
            base.OnInvalidated(flags, isLocalUpdate);
            // This reverses FillMapObject: every property, including the link, is reloaded from
            // the stored MOText, and then UpdateState recolors the item.
            MOText moText = MapObject as MOText;
            if (moText != null)
            {
                FontFamily = moText.FontFamily;
                FontSize = moText.FontSize;
                FontStyle = moText.FontStyle;
                Background = moText.Background;
                BorderBrush = moText.BorderBrush;
                BorderThickness = moText.BorderThickness;
                FontWeight = moText.FontWeight;
                Foreground = moText.Foreground;
                IsShadowDisplayed = moText.IsShadowDisplayed;
                Text = moText.Text;
                TextAlignment = moText.TextAlignment;
                Opacity = moText.Opacity;
                TextDecorations = moText.TextDecorations;
                ItemStateColors = moText.StateColors;
                // A null Link becomes Guid.Empty, which unlinks the item.
                EntityId = moText.Link.GetValueOrDefault();
                UpdateState();
            }
        }

        /// <summary>
        /// Update visual state.
        /// </summary>
        private void UpdateState()
        {
            // Only outside designer mode, with a Proxy and an MOText, is the background replaced.
            // The stored MOText background is passed in rather than the current Background, so a
            // state color already on screen never feeds back into the next result.
            if (Proxy != null && !IsInDesignerMode && MapObject is MOText)
            {
                Background = ItemColorHelper.GetShapeColor(Proxy, m_entityId, ItemStateColors, (MapObject as MOText).Background);
            }
        }

        #endregion
    }
}
