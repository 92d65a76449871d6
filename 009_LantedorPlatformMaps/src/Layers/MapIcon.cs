/*
 * The icon of an imported map symbol or layer: where its image comes from (an absolute address, or a
 * file of the imported archive whose bytes are kept), its anchor point and its scale.
 */
using System;
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;

namespace Lantedor.Platform.Maps.Layers
{
    public sealed class MapIcon
    {
        public bool IsAbsoluteUri { get; private set; }

        public string Uri { get; private set; }

        /// <summary>
        /// Bytes of the image when it came from the archive; null for an image found by its address.
        /// </summary>
        public byte[] Image { get; private set; }

        public double HotSpotX { get; set; }

        public double HotSpotY { get; set; }

        public HotSpotUnits HotSpotXUnits { get; set; }

        public HotSpotUnits HotSpotYUnits { get; set; }

        public double Scale { get; set; } = 1;

        public void SetImage(bool isAbsoluteUri, string uri, byte[] image)
        {
            IsAbsoluteUri = isAbsoluteUri;
            Uri = uri;
            Image = image;
        }

        public static MapIcon FromXml(XmlMapIcon xml)
        {
            if (xml == null)
            {
                return null;
            }
            var icon = new MapIcon
            {
                HotSpotX = xml.HotSpotX,
                HotSpotY = xml.HotSpotY,
                HotSpotXUnits = (HotSpotUnits)xml.HotSpotXUnits,
                HotSpotYUnits = (HotSpotUnits)xml.HotSpotYUnits,
                Scale = xml.Scale
            };
            icon.SetImage(xml.IsAbsoluteUri, xml.Uri, xml.Image);
            return icon;
        }
    }
}
