using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using System.Xml.Serialization;
using System.Security.Permissions;
using System.Xml;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.IntrusionDetection
{
    /// <summary>
    /// Defines the Xml of the part of a Intrusion Unit entity that is specific for this type of entity.
    /// </summary>
    [XmlRoot("IntrusionUnitXml")]
    [Serializable()]
    public sealed class IntrusionUnitXml : XmlBusinessObjectBase
    {
        #region Properties

        public static IntrusionUnitXml Default
        {
            get
            {
                return new IntrusionUnitXml();
            }
        }

        /// <summary>
        /// The capabilities flags of the parent extension.
        /// </summary>
        [XmlElement("Capabilities")]
        public int Caps { get; set; }

        [XmlIgnore()]
        public IntrusionUnitCapabilities Capabilities
        {
            get
            {
                return (IntrusionUnitCapabilities)Caps;
            }
            set
            {
                Caps = (int)value;
            }
        }

        [XmlElement("ClearLogsAfterDownload")]
        public bool ClearLogsAfterDownload
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the extension Id.
        /// </summary>
        [XmlElement("ExtensionId")]
        public Guid ExtensionId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the extension-specific string that uniquely identify this unit.
        /// </summary>
        [XmlElement("Id")]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the unit specific xml.
        /// </summary>
        [XmlElement("SpecificXml")]
        public string ExtensionXml
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value indicating whether this <see cref="IntrusionUnitXml"/> is activated.
        /// </summary>
        [XmlElement("IsActivated")]
        public bool IsActivated
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the command port.
        /// </summary>
        [XmlElement("CommandPort")]
        public ushort CommandPort
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the serial port.
        /// </summary>
        [XmlElement("SerialPort")]
        public string SerialPort
        {
            get;
            set;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes the <see cref="IntrusionUnitXml"/>.
        /// </summary>
        public IntrusionUnitXml()
            : base(typeof(IntrusionUnitXml))
        {
            IsActivated = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Deserializes the specified xml.
        /// </summary>
        /// <param name="sXml">The xml to deserialize.</param>
        /// <returns>The deserialized object.</returns>
        public static new IntrusionUnitXml Deserialize(string sXml)
        {
            return Deserialize(sXml, typeof(IntrusionUnitXml)) as IntrusionUnitXml;
        }

        #endregion
    }
}
