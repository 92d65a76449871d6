using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents the map or embedded application of a tile plugin, for the fields of the record that
    /// asked for it.
    /// </summary>
    public sealed class MapContent : TileContent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapContent"/> class.
        /// </summary>
        /// <param name="fields">The fields of the record shown.</param>
        public MapContent(FieldsCollection fields)
        {
            Fields = fields;
        }

        /// <summary>
        /// Gets the fields of the record shown.
        /// </summary>
        public FieldsCollection Fields { get; }
    }
}
