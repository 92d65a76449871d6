/*
 * Text label placed on a map that saves its look to XML data and rebuilds it on load. The
 * TextSerializedData constructor reads brushes, font, text and link from a live object.
 * FillWithSerializedData first runs the base link loading, then turns the stored values back into
 * frozen brushes and into font family, style and weight. Background and border colors are stored
 * as integers, and the foreground is stored as a Color.
 */
using Lantedor.Drawing;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Lantedor.Platform.Maps.MapObjects
{
    [MapObject("DC2D9DD8-4E9F-4F84-9E3C-3A187C6FE118", typeof(TextSerializedData))]
    public class MOText : MOLink
    {
        [XmlRoot("TextItem")]
        public sealed class TextSerializedData : LinkSerializedData
        {
            [XmlElement("BorderColor")]
            public int BorderColor { get; set; }
            [XmlElement("BorderThickness")]
            public Thickness BorderThickness { get; set; }
            [XmlElement("Entity")]
            public Guid Entity { get; set; }
            [XmlElement("FontFamily")]
            public string FontFamily { get; set; }
            [XmlElement("FontIsBold")]
            public bool FontIsBold { get; set; }
            [XmlElement("FontIsItalic")]
            public bool FontIsItalic { get; set; }
            [XmlElement("FontSize")]
            public double FontSize { get; set; }
            [XmlElement("Foreground")]
            public Color Foreground { get; set; }
            [XmlElement("IsShadowDisplaywed")]
            public bool IsShadowDisplayed { get; set; }
            [XmlElement("Opacity")]
            public double Opacity { get; set; }
            [XmlElement("Text")]
            public string Text { get; set; }
            [XmlElement("TextAlignment")]
            public TextAlignment TextAlignment { get; set; }
            [XmlElement("TextDecorations")]
            public TextDecorationCollection TextDecorations { get; set; }

            /// <summary>
            /// Used by XmlSerializer, which needs a public parameterless constructor; the
            /// constructor taking an MOText is for saving.
            /// </summary>
            public TextSerializedData()
            {
            }

            public TextSerializedData(MOText text)
                : base(text)
            {
                // Only a solid brush can be stored as one color. Any other brush kind leaves the
                // stored value at its default, which on load becomes a solid brush of that default
                // color.
                var bg = text.Background as SolidColorBrush;
                if (bg != null)
                {
                    Background = bg.Color.ToArgb();

                }

                var border = text.BorderBrush as SolidColorBrush;
                if (border != null)
                {
                    BorderColor = border.Color.ToArgb();

                }

                BorderThickness = text.BorderThickness;
                FontFamily = text.FontFamily.Source;
                FontSize = text.FontSize;
                // Only exact Bold is kept: SemiBold or Black is saved as false and reloads as
                // Normal.
                FontIsBold = text.FontWeight == FontWeights.Bold;
                // Likewise, Oblique is saved as not italic and reloads as Normal.
                FontIsItalic = text.FontStyle == FontStyles.Italic;

                var foreground = text.Foreground as SolidColorBrush;
                if (foreground != null)
                {
                    Foreground = foreground.Color;

                }

                Opacity = text.Opacity;
                Text = text.Text;
                TextAlignment = text.TextAlignment;
                TextDecorations = text.TextDecorations;
                // A null link is written as the default Guid instead of being left out.
                Entity = text.Link.GetValueOrDefault();
                StateColors = text.StateColors;
                IsShadowDisplayed = text.IsShadowDisplayed;
            }
        }

        public Brush BorderBrush { get; set; }

        public Thickness BorderThickness { get; set; }

        public Guid EntityId { get; set; }

        public FontFamily FontFamily { get; set; }

        public FontStyle FontStyle { get; set; }

        public FontWeight FontWeight { get; set; }

        public double FontSize { get; set; }

        public Brush Foreground { get; set; }

        public bool IsShadowDisplayed { get; set; }

        public double Opacity { get; set; }

        public string Text { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public TextDecorationCollection TextDecorations { get; set; }

        // override properties

        public override Guid Type
        {
            get { return EntityTypeId.Text; }
        }

        // override methods
        public override IMapObjectView CreateView()
        {
            return new Items.TextItem(this);
        }

        protected override void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            // Base link fields are filled first. If the data is not TextSerializedData, only those
            // are applied and the text properties keep their current values.
            base.FillWithSerializedData(proxy, mapId, data);

            var d = data as TextSerializedData;
            if (d != null)
            {
                // Freezing makes each rebuilt brush read-only, so it can be shared across threads;
                // a later change must assign a new brush.
                Background = new SolidColorBrush(d.Background.FromArgb());
                Background.Freeze();
                BorderBrush = new SolidColorBrush(d.BorderColor.FromArgb());
                BorderBrush.Freeze();
                BorderThickness = d.BorderThickness;
                FontFamily = new FontFamily(d.FontFamily);
                FontSize = d.FontSize;
                // The saved flags rebuild only Italic or Normal and only Bold or Normal, which
                // matches what the save side records.
                FontStyle = d.FontIsItalic ? FontStyles.Italic : FontStyles.Normal;
                FontWeight = d.FontIsBold ? FontWeights.Bold : FontWeights.Normal;
                Foreground = new SolidColorBrush(d.Foreground);
                Foreground.Freeze();
                Opacity = d.Opacity;
                Text = d.Text;
                TextAlignment = d.TextAlignment;
                TextDecorations = d.TextDecorations;
                if (TextDecorations != null)
                {
                    TextDecorations.Freeze();
                }
                // The stored Entity is loaded into EntityId, whereas the save constructor takes it
                // from Link.
                EntityId = d.Entity;
                StateColors = d.StateColors;
                IsShadowDisplayed = d.IsShadowDisplayed;
            }
        }
    }
}
