/*
 * Wraps one licence-plate read metadata entry as a report field. It takes its title from the
 * metadata's field name and builds its name by prefixing the CLS-compliant form of that name with
 * MD_, so metadata fields keep a separate set of names.
 */
using System;
using Lantedor.Platform.Interfaces.LicensePlateManagement;

namespace Lantedor.Synergis.Windows.Data.Fields
{
    /// <summary>
    /// Metadata  field
    /// </summary>
    public class MetadataField : Field
    {
        /// <summary>
        /// Gets the Metadata field
        /// </summary>
        public IMetadata Metadata { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public MetadataField(IMetadata metadata)
            : this(metadata, typeof(string))
        {
            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MetadataField(IMetadata metadata, Type type)
            : base("metadata", type, true)
        {
            if (metadata == null)
                throw new ArgumentNullException("metadata");

            Metadata = metadata;
            // For a field name such as Colour, the result is MD_ followed by what
            // ConvertToCLSCompliant returns for Colour.
            Name = GenerateMetaDataName(metadata.FieldName);
            Title = metadata.FieldName;
        }

        /// <summary>
        /// Clones the field.
        /// </summary>
        public override object Clone()
        {
            // The clone is rebuilt through the one-argument constructor, sharing the same
            // IMetadata instance, and then the source is handed to CloneCore.
            var field = new MetadataField(Metadata);
            field.CloneCore(this);
            return field;
        }

        /// <summary>
        /// Generates the metadata field name from a metadata field
        /// </summary>
        public static string GenerateMetaDataName(string name)
        {
            string metadataFieldName = ConvertToCLSCompliant(name);
            return string.Format("MD_{0}", metadataFieldName);
        }
    }
}
