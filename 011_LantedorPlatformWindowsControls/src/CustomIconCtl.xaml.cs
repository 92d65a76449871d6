/*
 * Lets the user choose an icon for one entity from a popup list, upload a new image as an icon,
 * delete uploaded icons or clear the choice. Initialize must run first, because every load and
 * save goes through Workspace.Proxy. Setting EntityGuid rebuilds m_customIcons. The list holds
 * built-in images for the entity type plus uploaded icons recorded per entity type in a custom
 * icon XML element of the system configuration. Changes to the selection or to the list raise
 * PropertyChanged through FireConfigurationChanged, which m_isUpdating holds back while a load is
 * running. AddCustomIcon and Save write the uploaded identifiers back into that XML element.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Lantedor.Drawing;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common.Interfaces.DatastoreProxy;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.CustomIcons;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Use this control to browse and select a custom icon
    /// </summary>
    public partial class CustomIconCtl
    {
        /// <summary>
        /// The browse icon button text.
        /// </summary>
        public static readonly DependencyProperty BrowseButtonTextProperty =
            DependencyProperty.Register("BrowseButtonText", typeof(string), typeof(CustomIconCtl),
            new PropertyMetadata(string.Format("{0}{1}",TLanguage.GetString(12474),TLanguage.GetString(3441))));

        /// <summary>
        /// Identifier of the chosen icon, where Guid.Empty means none. Each change reaches
        /// OnPropertyValueChanged, so listeners are notified unless a load is running.
        /// </summary>
        public static readonly DependencyProperty CustomIconProperty =
            DependencyProperty.Register(
                "CustomIcon",
                typeof(Guid),
                typeof(CustomIconCtl),
                new PropertyMetadata(Guid.Empty, OnPropertyValueChanged));

        /// <summary>
        /// The list of custom icons for the selected entity.
        /// </summary>
        public static readonly DependencyProperty CustomIconsProperty =
            DependencyProperty.Register("CustomIcons", typeof(ReadOnlyObservableCollection<CustomIconItem>), typeof(CustomIconCtl));

        /// <summary>
        /// WPF runs the callback only when the value really changes, so assigning the same GUID
        /// again does not reload the icon list.
        /// </summary>
        public static readonly DependencyProperty EntityGuidProperty =
            DependencyProperty.Register(
                "EntityGuid",
                typeof(Guid),
                typeof(CustomIconCtl),
                new PropertyMetadata(Guid.Empty, OnPropertyEntityGuidChanged));

        /// <summary>
        /// Read only once, when Initialize copies it into the MultiEntityToIconConverter resource.
        /// Setting it after Initialize has no effect on that converter.
        /// </summary>
        public static readonly DependencyProperty ShowCustomCameraIconProperty =
            DependencyProperty.Register("ShowCustomCameraIcon", typeof(bool), typeof(CustomIconCtl));

        /// <summary>
        /// Specifies if custom icon is supported in the current context.
        /// </summary>
        public static readonly DependencyProperty SupportCustomIconsProperty =
            DependencyProperty.Register("SupportCustomIcons", typeof(bool), typeof(CustomIconCtl), new PropertyMetadata(true));

        /// <summary>
        /// Backing list for CustomIcons. It holds Image items derived from the entity type and
        /// Custom items uploaded by users. Only the Custom items are ever serialized to the system
        /// configuration.
        /// </summary>
        private readonly ObservableCollection<CustomIconItem> m_customIcons =
            new ObservableCollection<CustomIconItem>();

        /// <summary>
        /// Taken from the control's resources on the first change-icon click and then reused as the
        /// popup content.
        /// </summary>
        private ContentControl m_iconsControl;
        /// <summary>
        /// First ItemsControl found inside m_iconsControl. Its ItemsSource is bound to CustomIcons.
        /// </summary>
        private ItemsControl m_iconsItemsControl;
        /// <summary>
        /// True while OnEntityGuidChanged repopulates the control, so that setting CustomIcon
        /// during the load does not raise PropertyChanged.
        /// </summary>
        private bool m_isUpdating;
        /// <summary>
        /// Created on the first change-icon click and only opened or closed afterwards.
        /// </summary>
        private BubblePopup m_popup;

        public CustomIconCtl()
        {
            // The read-only wrapper tracks m_customIcons live, so later adds and removes appear
            // through CustomIcons without reassigning the property.
            CustomIcons = new ReadOnlyObservableCollection<CustomIconItem>(m_customIcons);
            InitializeComponent();
        }

        /// <summary>
        /// Raised with null event arguments, so handlers must re-read the control's properties to
        /// see what changed.
        /// </summary>
        public event EventHandler PropertyChanged;

        /// <summary>
        /// Specifies if custom icon is supported in the current context.
        /// </summary>
        public bool SupportCustomIcons
        {
            get { return (bool)GetValue(SupportCustomIconsProperty); }
            set { SetValue(SupportCustomIconsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the browse icon button text.
        /// </summary>
        public string BrowseButtonText
        {
            get { return (string)GetValue(BrowseButtonTextProperty); }
            // The default value joins two localized strings with no separator. The private setter
            // means callers outside this class cannot replace it.
            private set { SetValue(BrowseButtonTextProperty, value); }
        }

        public Guid CustomIcon
        {
            get { return (Guid)GetValue(CustomIconProperty); }
            set { SetValue(CustomIconProperty, value); }
        }

        /// <summary>
        /// Gets or sets the list of custom icon identifiers for the selected entity.
        /// </summary>
        /// <value>
        /// The list of custom icon identifiers.
        /// </value>
        public ReadOnlyObservableCollection<CustomIconItem> CustomIcons
        {
            get { return (ReadOnlyObservableCollection<CustomIconItem>)GetValue(CustomIconsProperty); }
            private set { SetValue(CustomIconsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the entity GUID.
        /// </summary>
        public Guid EntityGuid
        {
            get { return (Guid)GetValue(EntityGuidProperty); }
            set { SetValue(EntityGuidProperty, value); }
        }

        /// <summary>
        /// Whether the icon converter should show the custom camera icon
        /// </summary>
        public bool ShowCustomCameraIcon
        {
            get { return (bool)GetValue(ShowCustomCameraIconProperty); }
            set { SetValue(ShowCustomCameraIconProperty, value); }
        }

        /// <summary>
        /// Gets or sets the current workspace.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Static dependency-property callback that forwards to the instance so the icon list is
        /// rebuilt for the new entity.
        /// </summary>
        private static void OnPropertyEntityGuidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomIconCtl ctl = d as CustomIconCtl;
            if (ctl != null)
            {
                ctl.OnEntityGuidChanged();
            }
        }

        /// <summary>
        /// Forwards CustomIcon changes to FireConfigurationChanged. The null-conditional call
        /// ignores any owner that is not a CustomIconCtl.
        /// </summary>
        private static void OnPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomIconCtl ctl = d as CustomIconCtl;
            ctl?.FireConfigurationChanged();
        }

        /// <summary>
        /// A Ctrl+double-click copies the entity GUID to the clipboard. For an area whose Link
        /// resolves to a map, a second line "Map: &lt;map guid&gt;" is appended. Any other click
        /// returns at once.
        /// </summary>
        private void OnEntityTypeMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount != 2 || (Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                return;
            }

            // Workspace must already be set here, because the entity lookup dereferences it before
            // the clipboard is touched.
            try
            {
                Guid identifier = EntityGuid;
                string clipboarContent = identifier.ToString();

                // If we're on a floor, copy the map identifier too
                var area = Workspace.Proxy.EntityManager.GetEntity<IBOArea>(identifier);
                // area.Link is used as the identifier of the map that the area belongs to.
                if (area != null)
                {
                    var map = Workspace.Proxy.EntityManager.GetEntity<IBOMap>(area.Link);
                    if (map != null)
                    {
                        clipboarContent += string.Format("{0}Map: {1}", Environment.NewLine, map.EntityGuid.ToString());
                    }
                }
                // Clipboard access can throw COMException. It is swallowed below, so the copy and
                // the blink feedback are simply skipped.
                Clipboard.Clear();
                Clipboard.SetText(clipboarContent);
                // Plays the BlinkStoryboard resource, if present, as visual feedback that the copy
                // succeeded.
                var blink = Resources["BlinkStoryboard"] as Storyboard;
                if (blink != null)
                {
                    blink.Begin();
                }
            }
            catch (COMException)
            {
                // sometimes werid exception are thrown related
                // to the clipboard. This should prevent them.
            }
        }

        /// <summary>
        /// Uploads a PNG or JPG file under a fresh GUID in the system configuration file cache. On
        /// success it selects the new icon and registers it in the list.
        /// </summary>
        private void OnButtonBrowseIconClick(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                openFileDialog.Filter = "Image files (*.png, *.jpg)|*.png;*.jpg";

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string fileName = openFileDialog.FileName;
                    // An empty file name or a missing proxy ends the click silently, with no
                    // message.
                    if (!string.IsNullOrEmpty(fileName) && Workspace.Proxy != null)
                    {
                        try
                        {
                            // Create a new identifier for the custom icon
                            Guid customIcon = Guid.NewGuid();
                            bool success;
                            var bitmap = new BitmapImage(new Uri(fileName, UriKind.Absolute));
                            // BitmapImage.Width and Height are in device-independent units, so the
                            // size test depends on the file's DPI as well as on its pixel count.
                            if (bitmap.Height > 256 || bitmap.Width > 256)
                            {
                                // Resize the image to be 256x256 max
                                var newBitmapSource = DrawUtil.SizeImageWithConstantAspectRatio(bitmap, new Size(256, 256));
                                // Save the bitmap in the system configuration with a new identifier
                                using (var stream = new MemoryStream())
                                {
                                    var png = new PngBitmapEncoder();
                                    png.Frames.Add(BitmapFrame.Create(newBitmapSource));
                                    png.Save(stream);
                                    // PngBitmapEncoder.Save leaves the stream positioned at its
                                    // end. Rewinding lets Image.FromStream read the encoded PNG
                                    // from the start.
                                    stream.Position = 0;

                                    success = Workspace.Proxy.FileCacheManager.SetCustomIcon(Guids.SystemConfiguration, System.Drawing.Image.FromStream(stream), customIcon, true);
                                }
                            }
                            else
                            {
                                // Save the bitmap in the system configuration with a new identifier
                                using (var image = System.Drawing.Image.FromFile(fileName))
                                {
                                    // Small images are passed on as loaded from the file, in their
                                    // original format. The using block disposes the image once
                                    // SetCustomIcon returns.
                                    success = Workspace.Proxy.FileCacheManager.SetCustomIcon(Guids.SystemConfiguration, image, customIcon, true);
                                }
                            }

                            // When SetCustomIcon reports failure, nothing changes and no message
                            // is shown. On success, listeners can be notified twice: once by the
                            // CustomIcon setter and once by AddCustomIcon.
                            if (success)
                            {
                                CustomIcon = customIcon;
                                AddCustomIcon(CustomIcon);
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception from loading, resizing or caching the image ends in
                            // this localized error box, and the selection stays unchanged.
                            EmoMessageBox.Show(TLanguage.GetString(12764),
                                               TLanguage.GetString(12747),
                                               TLanguage.GetString(25),
                                               EmoMessageBoxImage.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first click builds the popup around the icon list resource. PlacementTarget stays
        /// fixed to the button that opened it first.
        /// </summary>
        private void OnButtonChangeIconClick(object sender, RoutedEventArgs e)
        {
            if (m_iconsControl == null)
            {
                InitIconsControl();
            }

            if (m_popup == null)
            {
                m_popup = new BubblePopup();
                m_popup.BubbleContent = m_iconsControl;
                m_popup.DesiredPosition = BubblePosition.Above;
                m_popup.PlacementTarget = sender as Button;
            }

            m_popup.IsOpen = true;
            // Marking the event handled keeps the click from bubbling on to the parent elements.
            e.Handled = true;
        }

        /// <summary>
        /// The delete button sits inside the item template, so its DataContext is the
        /// CustomIconItem it belongs to.
        /// </summary>
        private void OnButtonDeleteCustomIconClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                CustomIconItem customIconItem = element.DataContext as CustomIconItem;
                if (customIconItem != null)
                {
                    RemoveCustomIcon(customIconItem.Identifier);
                }
            }
        }

        /// <summary>
        /// Clears the selection first, then closes the popup. The event is marked handled only when
        /// a popup exists.
        /// </summary>
        private void OnButtonResetIconClick(object sender, RoutedEventArgs e)
        {
            ResetCustomIcon();

            if (m_popup != null)
            {
                m_popup.IsOpen = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only a left click selects an icon. The item comes from the clicked element's
        /// DataContext, and the popup closes after the choice.
        /// </summary>
        private void OnCustomIconMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;

            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                CustomIconItem customIconItem = element.DataContext as CustomIconItem;
                if (customIconItem != null)
                {
                    CustomIcon = customIconItem.Identifier;

                    if (m_popup != null)
                    {
                        m_popup.IsOpen = false;
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the icon list for EntityGuid in two passes. The first adds built-in image enum
        /// values that ConvertBack maps to a non-empty file cache GUID. The second adds uploaded
        /// icons for the entity type whose file still exists in the file cache.
        /// </summary>
        private void OnEntityGuidChanged()
        {
            // The list is cleared and SupportCustomIcons is set to false before the lookup, so an
            // unknown entity leaves an empty, unsupported control.
            m_isUpdating = true;

            m_customIcons.Clear();
            SupportCustomIcons = false;

            // Workspace.Proxy is dereferenced without a check, so EntityGuid must not be set
            // before Initialize.
            IBOEntity entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(EntityGuid);
            if (entity != null)
            {
                bool isGhostCamera = entity is IBOCamera && ((IBOCamera)entity).IsGhostCamera;
                // Federated entities, ghost cameras and default system GUIDs get no custom icons.
                // For example, a ghost camera yields false and its list stays empty.
                SupportCustomIcons = !entity.IsFederated && !isGhostCamera && !Guids.IsDefaultSystemGuid(entity.EntityGuid);
                if (SupportCustomIcons)
                {
                    ImageEnumToImageConverter converter = new ImageEnumToImageConverter();
                    // Assigned while m_isUpdating is true, so loading the entity's current icon
                    // raises no PropertyChanged.
                    CustomIcon = entity.CustomIcon;

                    var customIcons = EntityImage.GetCustomIcons(entity.Type);
                    if (customIcons != null)
                    {
                        foreach (Enum value in EntityImage.GetCustomIcons(entity.Type))
                        {
                            Guid fileCacheGuid = (Guid)converter.ConvertBack(value);

                            // At these indexes should be null or String.Empty entries, we ignore them
                            if (fileCacheGuid != Guid.Empty)
                            {
                                m_customIcons.Add(new CustomIconItem(fileCacheGuid, CustomIconType.Image));
                            }
                        }
                    }

                    var systemConfiguration = Workspace.Proxy.EntityManager.SystemConfiguration;
                    List<SystemConfigData> systemConfigDataList = systemConfiguration?.GetSystemConfigElements(SystemConfigurationType.CustomIconConfiguration);
                    // Uploaded icons are read only when exactly one custom icon configuration
                    // element exists. With zero or several elements, only the built-in icons are
                    // listed.
                    if (systemConfigDataList != null && systemConfigDataList.Count == 1)
                    {
                        SystemConfigData data = systemConfigDataList[0];
                        CustomIconsConfiguration configuration = DeserializeCustomIconsData(data.Data);
                        if (configuration != null)
                        {
                            // DeserializeCustomIconsData falls back to an empty configuration on
                            // bad data, so this filter then finds no entries.
                            List<CustomIconConfiguration> iconConfigurations = configuration.Configurations.Where(c => c.EntityType == entity.Type).ToList();
                            if (iconConfigurations.Any())
                            {
                                foreach (CustomIconConfiguration customIconItem in iconConfigurations)
                                {
                                    foreach (Guid fileCacheGuid in customIconItem.FileCacheGuids)
                                    {
                                        // The file is fetched only to check that it still exists.
                                        // An identifier whose file is gone from the cache is left
                                        // out of the list.
                                        byte[] bytes = Workspace.Proxy.FileCacheManager.GetFile(systemConfiguration.EntityGuid, fileCacheGuid);
                                        if (bytes != null)
                                        {
                                            m_customIcons.Add(new CustomIconItem(fileCacheGuid, CustomIconType.Custom));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            m_isUpdating = false;
        }

        /// <summary>
        /// Adds new custom icon
        /// </summary>
        public void AddCustomIcon(Guid customIcon)
        {
            // Guid.Empty and identifiers already in the list are ignored. A new identifier is
            // appended as a Custom item, and the whole per-type XML is rewritten into the system
            // configuration. PropertyChanged fires even when nothing was added.
            if (customIcon != Guid.Empty && m_customIcons.All(c => c.Identifier != customIcon))
            {
                m_customIcons.Add(new CustomIconItem(customIcon, CustomIconType.Custom));

                var systemConfiguration = Workspace.Proxy.EntityManager.SystemConfiguration;
                systemConfiguration?.AddOrUpdateSystemConfigElement(SystemConfigurationType.CustomIconConfiguration, Guid.Empty, systemConfiguration.EntityGuid, SerializeCustomIconsData());
            }

            FireConfigurationChanged();
        }
        /// <summary>
        /// Initializes with specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            // Must be called before EntityGuid is set or any button is used, since those paths all
            // read Workspace.Proxy.
            Workspace = workspace;
            InitializeConverters(Workspace);
        }
        /// <summary>
        /// Forces a re-trigger of the binding associated with the CustomIcon property.
        /// </summary>
        /// <remarks>
        /// This must be done because the custom icon is stored as a file on disk, but is not associated
        /// to any property of the Workspace. Without this method, the CustomIcon property
        /// will not be updated even if the source image is different. (ie: only the first image
        /// dragged and dropped will be displayed)
        /// </remarks>
        public void InvalidateCustomIcon()
        {
            // Returns null when Image.Source on m_imgCustomIcon is not a multi-binding, and then
            // nothing is refreshed.
            MultiBindingExpression binding = BindingOperations.GetMultiBindingExpression(m_imgCustomIcon, Image.SourceProperty);
            if (binding != null)
            {
                binding.UpdateTarget();
            }
        }
        /// <summary>
        /// Removes the custom icon
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        public void RemoveCustomIcon(Guid identifier)
        {
            // With a proxy present, this drops the item from the list, clears the selection if it
            // pointed at that identifier, and deletes the file from the System category of the
            // cache. The stored XML list is rewritten only when Save or AddCustomIcon next runs.
            if (Workspace.Proxy != null)
            {
                CustomIconItem customIconItem = m_customIcons.FirstOrDefault(c => c.Identifier == identifier);
                if (customIconItem != null)
                {
                    m_customIcons.Remove(customIconItem);
                }

                if (CustomIcon == identifier)
                {
                    CustomIcon = Guid.Empty;
                }

                // RemoveFile is called even when the identifier was not in the list.
                Workspace.Proxy.FileCacheManager.RemoveFile(Guids.SystemConfiguration, identifier, FileCacheCategories.System);
                FireConfigurationChanged();
            }
        }
        /// <summary>
        /// Resets the custom icon value
        /// </summary>
        public void ResetCustomIcon()
        {
            // Raises PropertyChanged through the property callback only if an icon was selected
            // before.
            CustomIcon = Guid.Empty;
        }

        /// <summary>
        /// Writes the current Custom items of the entity type into the system configuration's
        /// custom icon element, using the same serialization as AddCustomIcon.
        /// </summary>
        public void Save()
        {
            IBOSystemConfiguration systemConfiguration = Workspace.Proxy.EntityManager.SystemConfiguration;
            systemConfiguration?.AddOrUpdateSystemConfigElement(SystemConfigurationType.CustomIconConfiguration, Guid.Empty, systemConfiguration.EntityGuid, SerializeCustomIconsData());
        }

        /// <summary>
        /// Never returns null for empty or unparseable input. Both cases yield a new
        /// CustomIconsConfiguration, and any deserialization exception is swallowed.
        /// </summary>
        private CustomIconsConfiguration DeserializeCustomIconsData(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                try
                {
                    using (StringReader reader = new StringReader(data))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(CustomIconsConfiguration));
                        return serializer.Deserialize(reader) as CustomIconsConfiguration;
                    }
                }
                catch (Exception)
                {
                }
            }

            return new CustomIconsConfiguration();
        }

        /// <summary>
        /// Central notification point for CustomIcon changes, list additions and removals. It stays
        /// silent while m_isUpdating is set.
        /// </summary>
        private void FireConfigurationChanged()
        {
            if (!m_isUpdating)
            {
                PropertyChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Converters are looked up by resource key. A missing key, or a resource of the wrong
        /// type, is skipped without error.
        /// </summary>
        private void InitializeConverters(IWorkspace workspace)
        {
            var entityToTypeNameConverter = Resources["EntityToTypeNameConverter"] as WorkspaceConverter;
            entityToTypeNameConverter?.Initialize(workspace);

            var multiEntityToIconConverter = Resources["MultiEntityToIconConverter"] as MultiEntityToIconConverter;
            if (multiEntityToIconConverter != null)
            {
                multiEntityToIconConverter.Initialize(workspace);
                multiEntityToIconConverter.ShowCustomCameraIcon = ShowCustomCameraIcon;
            }
        }

        /// <summary>
        /// Sets the popup content's DataContext to this control, so the "CustomIcons" binding path
        /// resolves against the CustomIcons property.
        /// </summary>
        private void InitIconsControl()
        {
            m_iconsControl = Resources["CustomIconsControl"] as ContentControl;
            if (m_iconsControl != null)
            {
                m_iconsControl.DataContext = this;
                m_iconsItemsControl = DependencyObjectHelper.FindFirstLogicalChildOfType<ItemsControl>(m_iconsControl);

                if (m_iconsItemsControl != null)
                {
                    m_iconsItemsControl.SetBinding(ItemsControl.ItemsSourceProperty, "CustomIcons");
                }
            }
        }

        /// <summary>
        /// Reads the stored XML, replaces the file cache GUID list of this entity type with the
        /// current Custom items, and keeps other types' entries. For example, stored Camera:[a,b],
        /// Door:[c] with a Door showing custom items [c,d] gives Camera:[a,b], Door:[c,d]. It
        /// returns String.Empty when there is no system configuration or the entity does not
        /// resolve.
        /// </summary>
        private string SerializeCustomIconsData()
        {
            string data = String.Empty;
            var systemConfiguration = Workspace.Proxy.EntityManager.SystemConfiguration;
            if (systemConfiguration != null)
            {
                var systemConfigDataList = systemConfiguration.GetSystemConfigElements(SystemConfigurationType.CustomIconConfiguration);
                // With zero or several elements, a fresh SystemConfigData is used instead, so the
                // existing stored entries are not read back.
                var configData = (systemConfigDataList != null && systemConfigDataList.Count == 1) ? systemConfigDataList[0] : new SystemConfigData();

                if (configData != null)
                {
                    CustomIconsConfiguration configuration = DeserializeCustomIconsData(configData.Data);
                    IBOEntity entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(EntityGuid);
                    if (entity != null && configuration != null)
                    {
                        CustomIconConfiguration customIconConfiguration = configuration.Configurations.FirstOrDefault(c => c.EntityType == entity.Type);
                        if (customIconConfiguration != null)
                        {
                            // Built-in Image items are excluded because they are derived again
                            // from the entity type on every load.
                            List<CustomIconItem> customIcons = m_customIcons.Where(c => c.Type == CustomIconType.Custom).ToList();
                            // An existing entry is emptied even when no Custom items remain, so
                            // the type stays present with an empty list.
                            customIconConfiguration.FileCacheGuids.Clear();

                            if (customIcons.Any())
                            {
                                customIconConfiguration.FileCacheGuids.AddRange(customIcons.Select(c => c.Identifier));
                            }
                        }
                        else
                        {
                            // A new entry for the type is added only when at least one Custom item
                            // exists. Otherwise the configuration is written back as it was read.
                            List<CustomIconItem> customIcons = m_customIcons.Where(c => c.Type == CustomIconType.Custom).ToList();
                            if (customIcons.Any())
                            {
                                customIconConfiguration = new CustomIconConfiguration() { EntityType = entity.Type, FileCacheGuids = new List<Guid>() };
                                customIconConfiguration.FileCacheGuids.AddRange(customIcons.Select(c => c.Identifier));
                                configuration.Configurations.Add(customIconConfiguration);
                            }
                        }

                        var builder = new StringBuilder();

                        using (StringWriter writer = new StringWriter(builder))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(CustomIconsConfiguration));
                            serializer.Serialize(writer, configuration);
                            data = builder.ToString();
                        }
                    }
                }
            }

            return data;
        }
        /// <summary>
        /// Defines custom icon items.
        /// </summary>
        public sealed class CustomIconItem : DependencyObject
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="CustomIconItem"/> class.
            /// </summary>
            public CustomIconItem(Guid identifier, CustomIconType type)
            {
                // Both values are set only here, so an item never changes after it is created.
                Identifier = identifier;
                Type = type;
            }

            /// <summary>
            /// Gets the identifier.
            /// </summary>
            public Guid Identifier { get; private set; }
            /// <summary>
            /// Gets the type.
            /// </summary>
            public CustomIconType Type { get; private set; }

            /// <summary>
            /// Returns a <see cref="String" /> that represents this instance.
            /// </summary>
            /// <returns>
            /// A <see cref="String" /> that represents this instance.
            /// </returns>
            public override string ToString()
            {
                // Formats the item as "<identifier>: <type>", for example "<guid>: Custom".
                return string.Format("{0}: {1}", Identifier, Type);
            }
        }
    }
}
