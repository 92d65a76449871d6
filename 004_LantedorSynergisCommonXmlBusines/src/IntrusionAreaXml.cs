using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Xml.Serialization;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.Synergis.Common.Config.Enumerations;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.IntrusionDetection
{
    /// <summary>
    /// The class defines the part of the intrusion <b>Area</b> xml file that is specific for this type of entity.
    /// </summary>
    [XmlRoot("IntrArea")]
    [Serializable()]
    public sealed class IntrusionAreaXml : XmlBusinessObjectBase
    {
        [XmlElement("AutoCreate")]
        public bool AutomaticallyCreated { get; set; }

        /// <summary>
        /// Gets or sets the capabilities of the area.
        /// </summary>
        /// <value>The caps.</value>
        /// <remarks>Mapped for serialization.</remarks>
        [XmlElement("Caps")]
        public int Caps { get; set; }

        /// <summary>
        /// Gets or sets the extension XML.
        /// </summary>
        /// <value>The extension XML.</value>
        [XmlElement("SpecificXml")]
        public string ExtensionXml { get; set; }

        /// <summary>
        /// Gets or sets the capabilities of this area.
        /// </summary>
        /// <value>The capabilities.</value>
        [XmlIgnore()]
        public IntrusionAreaCapabilities Capabilities
        {
            get
            {
                return (IntrusionAreaCapabilities)Caps;
            }
            set
            {
                Caps = (int)value;
            }
        }

        public static IntrusionAreaXml Default
        {
            get
            {
                return new IntrusionAreaXml();
            }
        }

        [XmlArray("Inputs")]
        [XmlArrayItem("In", Type = typeof(Guid))]
        public List<Guid> Inputs { get; set; }

        [XmlElement("PostArm")]
        public bool IsPostponingArm { get; set; }

        public IntrusionAreaXml()
            : base(typeof(IntrusionAreaXml))
        {
            Capabilities = IntrusionAreaCapabilities.All;
            Inputs = new List<Guid>();
        }

        public static new IntrusionAreaXml Deserialize(String xml)
        {
            return Deserialize(xml, typeof(IntrusionAreaXml)) as IntrusionAreaXml;
        }

        /// <summary>
        /// Adds an input to the input list, if it is not already in it.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <returns>True if the input was added; otherwise false.</returns>
        public bool AddInput(Guid id)
        {
            if(!Inputs.Contains(id))
            {
                Inputs.Add(id);
                return true;
            }
            return false;
        }
    }
}
