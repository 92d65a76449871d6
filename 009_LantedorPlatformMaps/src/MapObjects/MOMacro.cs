/*
 * Map object of a macro pin: the macro and, when UseExecutionContext is set, the parameters (an
 * execution context as XML) it is run with; saved with it. Its view is a Macro item.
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
    /// Keeps a macro together with the execution context it runs with, and saves both through
    /// MacroSerializedData, the data class the attribute names next to the type id and the entity
    /// type. On save, MapObject.Serialize builds that class from this object through its MOMacro
    /// constructor. On load, MapObject.Deserialize reads the XML into it and passes it to
    /// FillWithSerializedData, which reads the base entity values first and then the two macro
    /// values.
    /// </summary>
    [MapObject("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A05", EntityType.Macro, typeof(MacroSerializedData))]
    public class MOMacro : MOEntity
    {
        [XmlRoot("Macro")]
        public sealed class MacroSerializedData : EntitySerializedData
        {
            /// <summary>
            /// XmlSerializer needs this constructor to create the data while reading.
            /// </summary>
            public MacroSerializedData()
            {
            }

            public MacroSerializedData(MOMacro macro)
                : base(macro)
            {
                ExecutionContext = macro.ExecutionContext;
                UseExecutionContext = macro.UseExecutionContext;
            }

            [XmlElement("ExecutionContext")]
            public string ExecutionContext { get; set; }

            [XmlElement("UseExecutionContext")]
            public bool UseExecutionContext { get; set; }
        }

        public string ExecutionContext { get; set; }

        public bool UseExecutionContext { get; set; }

        public override Guid Type => EntityTypeId.Macro;

        public override IMapObjectView CreateView()
        {
            return new Items.Macro(this);
        }

        protected override void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);
            // Data of any other class gives null here, and the object keeps its own macro values.
            var macroData = data as MacroSerializedData;
            if (macroData != null)
            {
                ExecutionContext = macroData.ExecutionContext;
                UseExecutionContext = macroData.UseExecutionContext;
            }
        }
    }
}
