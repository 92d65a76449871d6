/*
 * A map object that may link to an entity (or to nothing) and colors itself by that entity's state:
 * the background brush and the colors per state of every map object, both saved with it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Lantedor.Drawing;
using Lantedor.Platform.Maps.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Maps.MapObjects
{
    public abstract class MOLink : MapObject
    {
        protected override void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);
            var linkData = data as LinkSerializedData;
            if (linkData != null)
            {
                Link = linkData.Link == Guid.Empty ? (Guid?)null : linkData.Link;
                Background = new SolidColorBrush(linkData.Background.FromArgb());
                Background.Freeze();
                StateColors = linkData.StateColors ?? new List<MapItemStateColor>();
            }
        }
    }
}
