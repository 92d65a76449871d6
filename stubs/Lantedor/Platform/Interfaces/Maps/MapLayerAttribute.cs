// Stand-in for the map platform's contract (not available here): declares the layer a map item is drawn on: the layer
// id, the text id of its caption and the largest scale at which it is shown; IsAlwaysDisplayed keeps it shown at
// every scale.
using System;

namespace Lantedor.Platform.Interfaces.Maps
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class MapLayerAttribute : Attribute
    {
        public MapLayerAttribute(string layerId, int captionId, double maximumScale)
        {
            LayerId = new Guid(layerId);
            CaptionId = captionId;
            MaximumScale = maximumScale;
        }

        public Guid LayerId { get; }

        public int CaptionId { get; }

        public double MaximumScale { get; }

        public bool IsAlwaysDisplayed { get; set; }
    }
}
