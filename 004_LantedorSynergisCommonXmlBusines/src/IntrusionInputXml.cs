/*
 * Maps an intrusion input's XML document to an object through XmlSerializer attributes. Capability
 * flags are stored as a raw unsigned integer under the Caps element and exposed as a typed enum.
 * Instances come from Default, from the constructor, or from Deserialize, which rebuilds one from
 * an XML string.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.Sentinel.Common.XmlBusinessObjects;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.IntrusionDetection
{
    /// <summary>
    /// Class representing an intrusion input's XML file.
    /// </summary>
    [XmlRoot()]
    public class IntrusionInputXml : XmlBusinessObjectBase
    {
        #region Properties

        /// <summary>
        /// Returns a new instance on every access, so changing one Default never affects another.
        /// </summary>
        public static IntrusionInputXml Default
        {
            get
            {
                return new IntrusionInputXml();
            }
        }

        /// <summary>
        /// Indicates what this input supports.
        /// </summary>
        [XmlIgnore()]
        public IntrusionInputCapabilities Capabilities
        {
            get
            {
                return (IntrusionInputCapabilities)SerializedCapabilities;
            }
            set
            {
                SerializedCapabilities = (uint)value;
            }
        }

        /// <summary>
        /// Public field written as the Caps element and hidden from property grids and editor
        /// completion; Capabilities reads and writes the same value as the enum type.
        /// </summary>
        [XmlElement("Caps")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public uint SerializedCapabilities;

        /// <summary>
        /// Extension specific xml content.
        /// </summary>
        [XmlElement()]
        public string SpecificXml { get; set; }

        #endregion

        #region Constructor

        public IntrusionInputXml()
            : base(typeof(IntrusionInputXml))
        {
        }

        #endregion

        /// <summary>
        /// Casts with as, so the result is null if the base deserializer returns an object of
        /// another type.
        /// </summary>
        public static new IntrusionInputXml Deserialize(String xml)
        {
            return Deserialize(xml, typeof(IntrusionInputXml)) as IntrusionInputXml;
        }        
    }
}
