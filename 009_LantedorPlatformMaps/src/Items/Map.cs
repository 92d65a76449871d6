/*
 * Map item of a link to another map: it shows the linked map's thumbnail (saved with the map's tiles
 * by the tile cruncher) and, on a double click, opens the linked map in its map host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Items
{
    /// <summary>
    /// Link on a map to another map: the item shows the linked map's thumbnail and can switch its
    /// map host to that map. The thumbnail is read from disk when the item is initialized and again
    /// whenever its entity id changes; no image means the template gets null. Clicks are handled
    /// only outside designer mode, and a double click hands the linked map's id to the host.
    /// </summary>
    public class Map : EntityMapItem
    {
        /// <summary>
        /// Dependency property so the template can bind to the thumbnail; it stays null until a
        /// thumbnail file is found.
        /// </summary>
        public static readonly DependencyProperty ThumbnailProperty =
            DependencyProperty.Register(nameof(Thumbnail), typeof(ImageSource), typeof(Map), new PropertyMetadata(null));

        static Map()
        {
            // Without this override the item would keep the base class's default style key instead
            // of looking up a style keyed by Map.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Map), new FrameworkPropertyMetadata(typeof(Map)));
        }

        public Map()
        {
        }

        public Map(MOMap map)
            : base(map)
        {
        }

        public ImageSource Thumbnail
        {
            get { return (ImageSource)GetValue(ThumbnailProperty); }
            set { SetValue(ThumbnailProperty, value); }
        }

        public override Guid Type => EntityTypeId.Map;

        public override IList<EntityType> SupportedEntityTypes => new List<EntityType> { EntityType.Map };

        protected override bool EnableMouseInputs => !IsInDesignerMode;

        public override void Initialize(IWorkspace workspace, IMapInstance mapInstance)
        {
            base.Initialize(workspace, mapInstance);
            Thumbnail = LoadThumbnail();
        }

        protected override void OnEntityIdChanged()
        {
            base.OnEntityIdChanged();
            // A new entity id points at another map, so the old thumbnail would be stale; null
            // clears it when the new map has none.
            Thumbnail = LoadThumbnail();
        }

        /// <summary>
        /// Opens the linked map in the map host.
        /// </summary>
        protected override bool HandleDoubleClick()
        {
            // Returning false reports the click as not handled, both when no host is around and
            // when no map is linked.
            if (MapHost == null || EntityId == Guid.Empty)
            {
                return false;
            }
            MapHost.MapId = EntityId;
            return true;
        }

        protected override IMapObject CreateMapObject()
        {
            return new MOMap();
        }

        private ImageSource LoadThumbnail()
        {
            // The id is formatted as 32 hex digits without hyphens, giving the folder name under
            // the cache folder.
            string path = Path.Combine(MapsHelper.CacheFolder, m_entityId.ToString("N"), "thumbnail.png");
            if (m_entityId == Guid.Empty || !File.Exists(path))
            {
                return null;
            }
            var image = new BitmapImage();
            image.BeginInit();
            // OnLoad reads the whole file during EndInit, so the file is not held open afterwards;
            // Freeze then makes the image read-only and usable from other threads.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(path);
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
