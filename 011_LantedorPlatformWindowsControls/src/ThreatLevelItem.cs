/*
 * An EntityItem for a threat level that adds a brush and a numeric rank read from the underlying
 * threat level entity. The public constructor parses the entity's color text with WPF's
 * ColorConverter and copies its level. The shared Empty instance stands for no threat level and
 * has a transparent brush.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Entities;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents a Threat Level item that contain two basic informations; 
    /// The name of the threat level and the color of it.
    /// </summary>
    public class ThreatLevelItem : EntityItem, IThreatLevelItem
    {
        /// <summary>
        /// Threat level color
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(SolidColorBrush), typeof(ThreatLevelItem), new PropertyMetadata(null));

        /// <summary>
        /// Gets the empty item associate to a Threat Level.
        /// </summary>
        public static readonly ThreatLevelItem Empty = new ThreatLevelItem()
        {
            Name = TLanguage.GetString(570),
            Color = Brushes.Transparent,
        };

        /// <summary>
        /// Gets the color of the threat level.
        /// </summary>
        public new SolidColorBrush Color
        {
            // The new modifier hides an inherited Color member, and the private setter means only
            // this class assigns the brush.
            get
            {
                return (SolidColorBrush) GetValue(ColorProperty);
            }
            private set
            {
                SetValue(ColorProperty, value);
            }
        }

        /// <summary>
        /// Stays 0 when the entity is not a threat level.
        /// </summary>
        public int Level { get; private set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="ThreatLevelItem"/> class.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="entity">The entity.</param>
        public ThreatLevelItem(IDatastoreProxy proxy, Guid entity)
            : base(proxy, entity)
        {
            // When the entity held by the base class is not an IBOThreatLevel, Color stays null
            // and Level stays 0.
            IBOThreatLevel item = m_boEntity as IBOThreatLevel;

            if (item != null)
            {
                try
                {
                    // Accepts the text forms that ColorConverter understands; for example
                    // "#FF0000" gives an opaque red brush. Text it cannot parse throws
                    // FormatException, which is caught below, leaving Color null while Level is
                    // still set.
                    object color = ColorConverter.ConvertFromString(item.Color);
                    if (color != null)
                    {
                        Color = new SolidColorBrush((System.Windows.Media.Color)color);
                    }
                }
                catch (FormatException){}

                Level = item.Level;
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="ThreatLevelItem"/> class from being created.
        /// </summary>
        private ThreatLevelItem()
        {
        }
    }
}
