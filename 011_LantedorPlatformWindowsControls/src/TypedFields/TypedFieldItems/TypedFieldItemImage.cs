/*
 * Implements an image custom field. Its stored value is ImageGuid, which identifies a picture in
 * the proxy's file cache, while ImageData holds the decoded bitmap for display. A change to the
 * Guid reaches OnValueChanged, which loads the picture through UpdateImageData. A change to the
 * bitmap reaches OnImageDataChanged, which re-encodes, shrinks and stores it through
 * UpdateImageGuid; the store returns a new ImageGuid. The flags m_isUpdatingData and
 * m_isUpdatingGuid stop each direction from starting the other. Both directions need
 * EntityProvider from InitializeExtraData or UpdateExtraData, and the Workspace set by Initialize
 * supplies the proxy they use.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Drawing;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Utils;
using Image = System.Drawing.Image;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    internal class TypedFieldItemImage : TypedFieldItemValueBase, ICustomFieldCachedData
    {
        #region Private IVars

        /// <summary>
        /// True while a picture is loaded into ImageData, so the resulting ImageData change does
        /// not upload it again.
        /// </summary>
        private bool m_isUpdatingData;
        /// <summary>
        /// True while a bitmap is stored, so the ImageGuid returned by the store does not reload
        /// the picture just saved.
        /// </summary>
        private bool m_isUpdatingGuid;

        /// <summary>
        /// Every change runs OnImageDataChanged, which stores the bitmap or raises a value change.
        /// </summary>
        public static readonly DependencyProperty ImageDataProperty =
            DependencyProperty.Register("ImageData", typeof(BitmapSource), typeof(TypedFieldItemImage),
            new PropertyMetadata(OnPropertyImageDataChanged));

        public static readonly DependencyProperty ImageTypeProperty =
            DependencyProperty.Register("ImageType", typeof(Lantedor.Drawing.ImageType), typeof(TypedFieldItemImage), new PropertyMetadata());

        /// <summary>
        /// Guid changes use the shared value-changed callback. The stored value of this item is the
        /// Guid, not the pixels.
        /// </summary>
        public static readonly DependencyProperty ImageGuidProperty =
            DependencyProperty.Register("ImageGuid", typeof(Guid), typeof(TypedFieldItemImage), new PropertyMetadata(TypedFieldItem.OnPropertyValueChanged));
        public static readonly DependencyProperty WorkspaceProperty = DependencyProperty.Register("Workspace", typeof(IWorkspace), typeof(TypedFieldItemImage));

        #endregion

        #region Constructors

        public TypedFieldItemImage(Guid guidValue)
            : base(guidValue, CustomFieldType.Image)
        {
            ImageGuid = Guid.Empty;
        }

        #endregion

        #region Public Properties & Methods

        public BitmapSource ImageData
        {
            get
            {
                return (BitmapSource)GetValue(ImageDataProperty);
            }
            set
            {
                SetValue(ImageDataProperty, value);
            }
        }

        public Lantedor.Drawing.ImageType ImageType
        {
            get
            {
                return (Lantedor.Drawing.ImageType)GetValue(ImageTypeProperty);
            }
            set
            {
                SetValue(ImageTypeProperty, value);
            }
        }

        public Guid ImageGuid
        {
            get
            {
                return (Guid)GetValue(ImageGuidProperty);
            }
            set
            {
                SetValue(ImageGuidProperty, value);
            }
        }
    

        public int MaximumImageSize
        {
            get
            {
                // Falls back to 20 when there is no proxy or no logged-on session; otherwise the
                // limit is read from the system configuration. The result is passed to ShrinkImage
                // as the size limit.
                return (Proxy != null && Proxy.Login.IsLoggedOn) ? Proxy.EntityManager.SystemConfiguration.MaxImageFileSizeInKB : 20;
            }
        }

        public IDatastoreProxy Proxy
        {
            get
            {
                return this.Workspace != null ? this.Workspace.Proxy : null;
            }
        }

        public IWorkspace Workspace
        {
            get
            {
                return (IWorkspace)GetValue(WorkspaceProperty);
            }
            set
            {
                SetValue(WorkspaceProperty, value);
            }
        }

        /// <summary>
        /// Set by InitializeExtraData or UpdateExtraData. While it is null, no loading or storing
        /// happens.
        /// </summary>
        private ICustomFieldEntity EntityProvider { get; set; }
        #endregion

        #region TypedFieldItem Members

        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);
            this.Workspace = workspace;
        }

        public void InitializeExtraData(ICustomFieldEntity entityProvider)
        {
            EntityProvider = entityProvider;
            // Loads the picture for the current ImageGuid now that the provider is known.
            UpdateImageData();
        }

        public void UpdateExtraData(ICustomFieldEntity entityProvider)
        {
            EntityProvider = entityProvider;
            // Reloads only when a Guid exists but no bitmap has been loaded yet.
            if (ImageGuid != Guid.Empty && ImageData == null)
            {
                this.UpdateImageData();
            }
            // Always stores the current bitmap, or a null picture when there is none, which may
            // replace ImageGuid with the Guid the store returns.
            UpdateImageGuid();
        }

        public void SaveExtraData()
        {
            // Requires EntityProvider from one of the ExtraData calls. It records the current
            // ImageGuid against this field's GuidValue.
            EntityProvider.SetCustomFieldImageValue(this.GuidValue, ImageGuid);
        }

        /// <summary>
        /// This function is to be overloaded by subclass. Reset to default value as 
        /// specified by the value constraints.
        /// </summary>
        public override void ResetToDefaultValue()
        {
            // Has no else branch: a default that is not a Guid leaves the current image in place.
            if (DefaultValue is Guid)
                this.SetValue((Guid)DefaultValue);
        }

        public override void SetValue(XmlCustomField.ColumnKeyPair keyPair)
        {
            ImageGuid = keyPair.ImageValue;
        }

        public override void SetValue(object value)
        {
            // A Guid changes which picture is referenced and goes through the load path. A
            // BitmapSource replaces the pixels and goes through the store path.
            if (value is Guid)
                ImageGuid = (Guid)value;
            else if (value is BitmapSource)
                ImageData = (BitmapSource)value;
            else
                throw new ArgumentOutOfRangeException();
        }

        public override bool IsValueValid()
        {
            // A mandatory field needs a loaded bitmap; a Guid alone is not enough.
            return IsMandatory ? (ImageData != null) : base.IsValueValid();
        }

        public override object Value
        {
            get { return ImageGuid; }
        }

        public override string ValueAsText
        {
            get
            {
                if (ImageData == null)
                    return null;

                // Non-file sources are shown by BitmapSource.ToString. File-backed BitmapImage
                // sources are shown by their file name.
                string imagePath = ImageData.ToString();
                if (ImageData is BitmapImage)
                {
                    try
                    {
                        // UriSource may be null or not a file URI. The exception is logged and the
                        // ToString text is kept.
                        var file = new FileInfo(((BitmapImage)ImageData).UriSource.LocalPath);
                        imagePath = file.Name;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Problem while getting CustomFieldItemImage's image path: " + ex);
                    }
                }
                // For example "photo.png (PNG)".
                return string.Format("{0} ({1})", imagePath, ImageType);
            }
        }

        #endregion

        #region Private Methods

        private void UpdateImageData()
        {
            // Skipped while a Guid is being written, and while there is no provider.
            if (!m_isUpdatingGuid && EntityProvider != null)
            {
                try
                {
                    // Set before ImageData is assigned, so OnImageDataChanged reaches
                    // UpdateImageGuid and returns at once.
                    m_isUpdatingData = true;
                    // The GDI image is disposed after conversion. A null result gives ImageType
                    // Unknown and a null ImageData.
                    using (Image image = Proxy.FileCacheManager.GetCustomFieldPicture(EntityProvider.CustomFieldProviderGuid, ImageGuid, GuidValue))
                    {
                        ImageType = GetImageType(image);
                        var realImage = image as System.Drawing.Bitmap;
                        ImageData = realImage != null ? realImage.ToBitmapSource() : null;
                    }
                }
                finally
                {
                    // Cleared in finally, so a failed fetch does not block later uploads.
                    m_isUpdatingData = false;
                }
            }
        }

        private void UpdateImageGuid()
        {
            if (m_isUpdatingData)
                return;

            if (EntityProvider == null)
                return;

            // Guards the ImageGuid assignment below, so a value change caused by it skips the
            // reload in UpdateImageData.
            m_isUpdatingGuid = true;
            if (ImageData != null)
            {
                // The bitmap is encoded in its recorded format, decoded as a System.Drawing image,
                // shrunk to MaximumImageSize as PNG, and stored. The store returns the Guid that
                // becomes the new value.
                BitmapEncoder encoder = GetEncoder(ImageType);
                encoder.Frames.Add(BitmapFrame.Create(ImageData));
                using (var ms = new MemoryStream())
                {
                    encoder.Save(ms);
                    // The stream is rewound so Image.FromStream reads the encoded bytes from the
                    // start.
                    ms.Seek(0, SeekOrigin.Begin);
                    using (var image = Image.FromStream(ms))
                    using (Image scaledImage = Lantedor.Drawing.DrawUtil.ImageResizerEngine.ShrinkImage(image, MaximumImageSize, System.Drawing.Imaging.ImageFormat.Png))
                    {
                        ImageGuid = Proxy.FileCacheManager.SetCustomFieldPicture(EntityProvider.CustomFieldProviderGuid, GuidValue, scaledImage);
                    }
                }
            }
            else
            {
                // A cleared image is stored as a null picture, and the Guid returned by the store
                // replaces the old one.
                ImageGuid = Proxy.FileCacheManager.SetCustomFieldPicture(EntityProvider.CustomFieldProviderGuid, GuidValue, null);
            }
            m_isUpdatingGuid = false;
        }

        private BitmapEncoder GetEncoder(Lantedor.Drawing.ImageType imageType)
        {
            switch (imageType)
            {
                case ImageType.JPG:
                    JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder();
                    // Maximum JPEG quality limits extra loss, since the bitmap is encoded again on
                    // each store.
                    jpegBitmapEncoder.QualityLevel = 100;
                    return jpegBitmapEncoder;

                case ImageType.BMP:
                    return new BmpBitmapEncoder();

                case ImageType.GIF:
                    return new GifBitmapEncoder();

                // Unknown and any unlisted type are encoded as PNG.
                default:
                case ImageType.Unknown:
                case ImageType.PNG:
                    return new PngBitmapEncoder();
            }
        }

        /// <summary>
        /// Compares RawFormat Guids. Any format other than BMP, GIF or JPEG, including PNG itself,
        /// maps to PNG, and a null image gives Unknown.
        /// </summary>
        private Lantedor.Drawing.ImageType GetImageType(Image image)
        {
            if (image == null)
                return Lantedor.Drawing.ImageType.Unknown;

            if (image.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Bmp.Guid)
                return Lantedor.Drawing.ImageType.BMP;

            if (image.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Gif.Guid)
                return Lantedor.Drawing.ImageType.GIF;

            if (image.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Jpeg.Guid)
                return Lantedor.Drawing.ImageType.JPG;

            return Lantedor.Drawing.ImageType.PNG;
        }
        

        #endregion

        #region TypedFieldItemValueBase Members

        protected override void GetValue(ref XmlCustomField.ColumnKeyPair keyPair)
        {
            keyPair.ImageValue = ImageGuid;
        }

        /// <summary>
        /// Base notification runs first, then the picture for the new Guid is loaded. The load is
        /// skipped while a store is in progress.
        /// </summary>
        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            UpdateImageData();
        }

        private void OnImageDataChanged()
        {
            // With a provider, new pixels are stored and the resulting ImageGuid change produces
            // the notification. Without one, the change is reported directly, because nothing can
            // be stored yet.
            if (EntityProvider != null)
            {
                UpdateImageGuid();
                
            }
            else
            {
                base.OnValueChanged();
            }
        }

        private static void OnPropertyImageDataChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TypedFieldItemImage propertyOwner = sender as TypedFieldItemImage;
            if (propertyOwner != null)
                propertyOwner.OnImageDataChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The flag makes the ImageData change return early in UpdateImageGuid, so
                // releasing the bitmap on dispose does not store a null picture.
                m_isUpdatingData = true;
                ImageData = null;
                m_isUpdatingData = false;
            }
        }
        #endregion
    }
}
