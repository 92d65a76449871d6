/*
 * Map object of a device (input, output, relay) placed on a map, with the output behaviors offered
 * on it; saved with its colors. Its view is a Device item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Serialization;
using Lantedor.Drawing;
using Lantedor.Platform.Maps.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Objects;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.MapObjects
{
    [MapObject("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A04", EntityType.Device, typeof(DeviceSerializedData))]
    public class MODevice : MOEntity
    {
        /// <summary>
        /// Derives from EntitySerializedData rather than LinkSerializedData, so it carries its own
        /// Background and StateColors alongside the entity id.
        /// </summary>
        [XmlRoot("Device")]
        public sealed class DeviceSerializedData : EntitySerializedData
        {
            public DeviceSerializedData()
            {
            }

            public DeviceSerializedData(MODevice device)
                : base(device)
            {
                // Only a SolidColorBrush has a single color to store; any other brush leaves
                // Background at 0.
                var background = device.Background as SolidColorBrush;
                if (background != null)
                {
                    Background = background.Color.ToArgb();
                }
                // StateColors and OutputBehaviors are assigned by reference, so the data shares
                // those lists with the device.
                StateColors = device.StateColors;
                OutputBehaviors = device.OutputBehaviors;
                IsStateVisible = device.IsStateVisible;
            }

            [XmlElement("Background")]
            public int Background { get; set; }

            [XmlArray("StateColors")]
            public List<MapItemStateColor> StateColors { get; set; }

            [XmlArray("OutputBehaviors")]
            public List<OutputBehaviorItem> OutputBehaviors { get; set; }

            /// <summary>
            /// Starts true so that, when the element is absent from the XML, XmlSerializer leaves
            /// the state shown.
            /// </summary>
            [XmlElement("IsStateVisible")]
            public bool IsStateVisible { get; set; } = true;
        }

        public List<OutputBehaviorItem> OutputBehaviors { get; set; } = new List<OutputBehaviorItem>();

        public override Guid Type => EntityTypeId.Device;

        public override IMapObjectView CreateView()
        {
            return new Items.Device(this);
        }

        protected override void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);
            var deviceData = data as DeviceSerializedData;
            if (deviceData != null)
            {
                // Background is rebuilt from the stored ARGB integer on every load, even when 0
                // was written because the saved brush was not solid.
                Background = new SolidColorBrush(deviceData.Background.FromArgb());
                // A frozen brush can no longer change and may be used from any thread, so views
                // can share it.
                Background.Freeze();
                // Null lists, as when the XML lacks the element, become empty so later code need
                // not check for null.
                StateColors = deviceData.StateColors ?? new List<MapItemStateColor>();
                OutputBehaviors = deviceData.OutputBehaviors ?? new List<OutputBehaviorItem>();
                IsStateVisible = deviceData.IsStateVisible;
            }
        }
    }
}
