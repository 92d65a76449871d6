/*
 * Map item of a picture placed on a map: the image saved with its map object, drawn with the
 * stretch saved with it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Items
{
    public class ImageItem : MapItem
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(ImageSource), typeof(ImageItem), new PropertyMetadata(null));

        /// <summary>
        /// Uniform is the stretch of an item built without a map object; the constructor from an
        /// MOImage replaces it with the saved stretch.
        /// </summary>
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register(nameof(Stretch), typeof(Stretch), typeof(ImageItem), new PropertyMetadata(Stretch.Uniform));

        static ImageItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageItem), new FrameworkPropertyMetadata(typeof(ImageItem)));
        }

        public ImageItem()
        {
        }

        public ImageItem(MOImage image)
            : base(image)
        {
            // A missing or empty saved image leaves Source null, so the item draws no picture.
            Source = Decode(image.Image);
            Stretch = image.Stretch;
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        public override Guid Type => EntityTypeId.Image;

        /// <summary>
        /// The entity the picture links to, or Guid.Empty.
        /// </summary>
        public Guid EntityId => MapObject.Link ?? Guid.Empty;

        protected override IMapObject CreateMapObject()
        {
            return new MOImage();
        }

        /// <summary>
        /// Turns the image bytes saved with the map object into a bitmap; null or zero-length data
        /// returns null instead of reaching the decoder.
        /// </summary>
        private static ImageSource Decode(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            var image = new BitmapImage();
            image.BeginInit();
            // OnLoad reads the whole stream during EndInit, so the finished bitmap no longer needs
            // the MemoryStream.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(data);
            image.EndInit();
            // A frozen bitmap is read-only and can be shared across threads.
            image.Freeze();
            return image;
        }
    }
}
