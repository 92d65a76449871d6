/*
 * Map object of a camera, with its field of view and whether the map shows its motion and its recording; its view is
 * a Camera item.
 */
using System;
using System.Xml.Serialization;
using Lantedor.Platform.Maps.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Ties this class to camera entities and names CameraSerializedData as its saved data type.
    /// </summary>
    [MapObject("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A0C", EntityType.Camera, typeof(CameraSerializedData))]
    public class MOCamera : MOFieldOfViewEntity
    {
        /// <summary>
        /// Sealed and rooted at a Camera element, it adds two flags to the field-of-view values it
        /// inherits.
        /// </summary>
        [XmlRoot("Camera")]
        public sealed class CameraSerializedData : FieldOfViewSerializedData
        {
            /// <summary>
            /// XmlSerializer needs this public parameterless constructor to rebuild the data when
            /// reading.
            /// </summary>
            public CameraSerializedData()
            {
            }

            public CameraSerializedData(MOCamera camera)
                : base(camera)
            {
                ShowMotion = camera.ShowMotion;
                ShowRecording = camera.ShowRecording;
            }

            [XmlElement("ShowMotion")]
            public bool ShowMotion { get; set; }

            [XmlElement("ShowRecording")]
            public bool ShowRecording { get; set; }
        }

        /// <summary>
        /// This flag is copied into and out of CameraSerializedData, and so is ShowRecording; a new
        /// flag must be added to that constructor and to FillWithSerializedData, or it is lost when
        /// saving or loading.
        /// </summary>
        public bool ShowMotion { get; set; }

        public bool ShowRecording { get; set; }

        public override Guid Type => EntityTypeId.Camera;

        public override IMapObjectView CreateView()
        {
            return new Items.Camera(this);
        }

        /// <summary>
        /// The base call runs first so the link and field-of-view values are set; when data is not
        /// CameraSerializedData, both flags keep their current values.
        /// </summary>
        protected override void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);
            var cameraData = data as CameraSerializedData;
            if (cameraData != null)
            {
                ShowMotion = cameraData.ShowMotion;
                ShowRecording = cameraData.ShowRecording;
            }
        }
    }
}
