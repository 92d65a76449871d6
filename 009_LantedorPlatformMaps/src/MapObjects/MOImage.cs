/*
 * Map object of a picture placed on a map: the encoded image and how it is stretched, saved with it.
 */
using System;
using System.Windows.Media;
using System.Xml.Serialization;
using Lantedor.Platform.Maps.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Unlike the entity map objects, the attribute names no entity type, only ImageSerializedData
    /// as the saved form.
    /// </summary>
    [MapObject("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A09", typeof(ImageSerializedData))]
    public class MOImage : MapObject
    {
        [XmlRoot("Image")]
        public sealed class ImageSerializedData : SerializedData
        {
            public ImageSerializedData()
            {
            }

            public ImageSerializedData(MOImage image)
                : base(image)
            {
                Image = image.Image;
                Stretch = image.Stretch;
            }

            /// <summary>
            /// XmlSerializer writes the byte array as base64 text under a Data element.
            /// </summary>
            [XmlElement("Data")]
            public byte[] Image { get; set; }

            [XmlElement("Stretch")]
            public Stretch Stretch { get; set; }
        }

        public byte[] Image { get; set; }

        /// <summary>
        /// Uniform scales the picture to fit while keeping its aspect ratio.
        /// </summary>
        public Stretch Stretch { get; set; } = Stretch.Uniform;

        public override Guid Type => EntityTypeId.Image;

        public override IMapObjectView CreateView()
        {
            return new Items.ImageItem(this);
        }

        /// <summary>
        /// The encoded bytes are taken as they are; nothing here decodes or checks them.
        /// </summary>
        protected override void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);
            var imageData = data as ImageSerializedData;
            if (imageData != null)
            {
                // The array is assigned, not copied, so the object and the data share one buffer.
                Image = imageData.Image;
                Stretch = imageData.Stretch;
            }
        }
    }
}
