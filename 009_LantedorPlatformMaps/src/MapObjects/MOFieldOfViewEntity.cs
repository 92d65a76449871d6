/*
 * A map object of an entity that sees (a camera): where its field of view looks and how far, how wide and how high,
 * the pan, tilt and zoom of a movable one, and whether the field of view is shown; saved with the entity.
 */
using System;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Maps.MapObjects
{
    public abstract class MOFieldOfViewEntity : MOEntity
    {
        /// <summary>
        /// Left unsealed so that camera data can extend it; it carries no XmlRoot of its own.
        /// </summary>
        public class FieldOfViewSerializedData : EntitySerializedData
        {
            public FieldOfViewSerializedData()
            {
            }

            /// <summary>
            /// Copies all twelve values; FillWithSerializedData copies the same twelve back, so a
            /// property added to one list must be added to the other or it is lost on save or on
            /// load.
            /// </summary>
            public FieldOfViewSerializedData(MOFieldOfViewEntity entity)
                : base(entity)
            {
                Altitude = entity.Altitude;
                Angle = entity.Angle;
                AngleOfView = entity.AngleOfView;
                // Distance and MaxDistance are saved separately; nothing here keeps Distance at or
                // below MaxDistance (100 and 200 by default).
                Distance = entity.Distance;
                HardwareOffset = entity.HardwareOffset;
                IsReversed = entity.IsReversed;
                MaxDistance = entity.MaxDistance;
                Offset = entity.Offset;
                Pan = entity.Pan;
                ShowFieldOfView = entity.ShowFieldOfView;
                Tilt = entity.Tilt;
                Zoom = entity.Zoom;
            }

            /// <summary>
            /// Each initializer here matches the one on the object's property (3, 45, 100, 200, 75,
            /// 1, 1), so a value missing from the XML loads as the same default that a new object
            /// starts with.
            /// </summary>
            [XmlElement("Altitude")]
            public double Altitude { get; set; } = 3;

            [XmlElement("Angle")]
            public double Angle { get; set; }

            [XmlElement("AngleOfView")]
            public double AngleOfView { get; set; } = 45;

            [XmlElement("Distance")]
            public double Distance { get; set; } = 100;

            [XmlElement("HardwareOffset")]
            public double HardwareOffset { get; set; }

            [XmlElement("IsReversed")]
            public bool IsReversed { get; set; }

            [XmlElement("MaxDistance")]
            public double MaxDistance { get; set; } = 200;

            [XmlElement("Offset")]
            public double Offset { get; set; } = 75;

            [XmlElement("Pan")]
            public double Pan { get; set; }

            [XmlElement("ShowFieldOfView")]
            public bool ShowFieldOfView { get; set; }

            [XmlElement("Tilt")]
            public double Tilt { get; set; } = 1;

            [XmlElement("Zoom")]
            public double Zoom { get; set; } = 1;
        }

        /// <summary>
        /// These defaults mirror FieldOfViewSerializedData; changing one here without the other
        /// makes new objects and reloaded ones disagree.
        /// </summary>
        public double Altitude { get; set; } = 3;

        public double Angle { get; set; }

        public double AngleOfView { get; set; } = 45;

        public double Distance { get; set; } = 100;

        public double HardwareOffset { get; set; }

        public bool IsReversed { get; set; }

        public double MaxDistance { get; set; } = 200;

        public double Offset { get; set; } = 75;

        public double Pan { get; set; }

        /// <summary>
        /// Off by default, so a loaded object shows no field of view unless the saved data says so.
        /// </summary>
        public bool ShowFieldOfView { get; set; }

        public double Tilt { get; set; } = 1;

        public double Zoom { get; set; } = 1;

        protected override void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            // The base call comes first so the entity link from EntitySerializedData is set before
            // the field-of-view values.
            base.FillWithSerializedData(proxy, mapId, data);
            var fieldOfViewData = data as FieldOfViewSerializedData;
            // Data of any other type leaves every field-of-view value as it was, which for a new
            // object means the defaults above.
            if (fieldOfViewData != null)
            {
                Altitude = fieldOfViewData.Altitude;
                Angle = fieldOfViewData.Angle;
                AngleOfView = fieldOfViewData.AngleOfView;
                Distance = fieldOfViewData.Distance;
                HardwareOffset = fieldOfViewData.HardwareOffset;
                IsReversed = fieldOfViewData.IsReversed;
                MaxDistance = fieldOfViewData.MaxDistance;
                Offset = fieldOfViewData.Offset;
                Pan = fieldOfViewData.Pan;
                ShowFieldOfView = fieldOfViewData.ShowFieldOfView;
                Tilt = fieldOfViewData.Tilt;
                Zoom = fieldOfViewData.Zoom;
            }
        }
    }
}
