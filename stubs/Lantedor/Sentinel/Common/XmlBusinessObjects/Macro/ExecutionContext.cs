// Stand-in for the directory's macro records (the framework assembly is not here): the parameters a macro is run with,
// saved as XML with the map's macro pins.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Macro
{
    [XmlRoot("ExecutionContext")]
    public class ExecutionContext
    {
        [XmlElement("Parameter")]
        public List<ExecutionParameter> ExecutionParameters { get; set; } = new List<ExecutionParameter>();

        /// <summary>
        /// A copy whose parameters can be changed without changing this context's.
        /// </summary>
        public ExecutionContext Clone()
        {
            var clone = new ExecutionContext();
            foreach (ExecutionParameter parameter in ExecutionParameters)
            {
                clone.ExecutionParameters.Add(new ExecutionParameter { PropertyName = parameter.PropertyName, TypeName = parameter.TypeName, ValueText = parameter.ValueText });
            }
            return clone;
        }

        /// <summary>
        /// Gives the context's parameter of the same property the value of <paramref name="parameter"/>; a parameter
        /// of a property the context does not have is added.
        /// </summary>
        public void UpdateParameter(ExecutionParameter parameter)
        {
            ExecutionParameter existing = ExecutionParameters.Find(p => p.PropertyName == parameter.PropertyName);
            if (existing == null)
            {
                ExecutionParameters.Add(parameter);
            }
            else if (!ReferenceEquals(existing, parameter))
            {
                existing.TypeName = parameter.TypeName;
                existing.ValueText = parameter.ValueText;
            }
        }

        /// <summary>
        /// The context read from its XML; null for empty or unreadable text.
        /// </summary>
        public static ExecutionContext Deserialize(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (ExecutionContext)new XmlSerializer(typeof(ExecutionContext)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// One parameter a macro is run with: the property it sets, the type of its value and the value (kept as
        /// invariant text).
        /// </summary>
        public class ExecutionParameter
        {
            [XmlAttribute("Name")]
            public string PropertyName { get; set; }

            [XmlAttribute("Type")]
            public string TypeName { get; set; }

            [XmlText]
            public string ValueText { get; set; }

            [XmlIgnore]
            public Type Type => TypeName == null ? typeof(string) : System.Type.GetType(TypeName) ?? typeof(string);

            /// <summary>
            /// The value read back as its type; set, it is written as invariant text.
            /// </summary>
            [XmlIgnore]
            public object Value
            {
                get { return ValueText == null ? null : TypeDescriptor.GetConverter(Type).ConvertFromInvariantString(ValueText); }
                set { ValueText = value == null ? null : TypeDescriptor.GetConverter(Type).ConvertToInvariantString(value); }
            }
        }
    }
}
