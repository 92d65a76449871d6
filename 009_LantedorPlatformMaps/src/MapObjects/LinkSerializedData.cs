/*
 * Saved data of a map object that may link to an entity and colors itself by that entity's state:
 * the base values, the link, the background color (as an ARGB integer) and the colors per state.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Drawing;
using Lantedor.Platform.Maps.Common;

namespace Lantedor.Platform.Maps.MapObjects
{
    public class LinkSerializedData : SerializedData
    {
        public LinkSerializedData()
        {
        }

        public LinkSerializedData(MOLink link)
            : base(link)
        {
            Link = link.Link.GetValueOrDefault();
            var background = link.Background as System.Windows.Media.SolidColorBrush;
            if (background != null)
            {
                Background = background.Color.ToArgb();
            }
            StateColors = link.StateColors;
        }

        [XmlElement("Link")]
        public Guid Link { get; set; }

        [XmlElement("Background")]
        public int Background { get; set; }

        [XmlArray("StateColors")]
        public List<MapItemStateColor> StateColors { get; set; }
    }
}
