using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents the content of an activity trail record.
    /// </summary>
    public sealed class ActivityTrailContent : TileContentGroup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityTrailContent"/> class.
        /// </summary>
        /// <param name="fields">The fields of the activity.</param>
        public ActivityTrailContent(FieldsCollection fields)
            : base(fields)
        {
        }
    }
}
