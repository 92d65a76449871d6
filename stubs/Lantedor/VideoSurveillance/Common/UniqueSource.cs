// Stand-in for the video framework (the framework assembly is not here): a source of archived media, named by the
// collection (camera), encoder, usage (stream), origin and media type it comes from; equal by value.
using System;

namespace Lantedor.VideoSurveillance.Common
{
    public class UniqueSource : IEquatable<UniqueSource>
    {
        public UniqueSource()
        {
        }

        public UniqueSource(Guid collectionGuid, Guid encoderGuid, Guid usageGuid, Guid originGuid, Guid mediaTypeGuid)
        {
            Collection = collectionGuid;
            EncoderGuid = encoderGuid;
            UsageGuid = usageGuid;
            OriginGuid = originGuid;
            MediaTypeGuid = mediaTypeGuid;
        }

        /// <summary>
        /// The number of the source in the archive that lists it.
        /// </summary>
        public int Id { get; set; }

        public Guid Collection { get; set; }

        public string CollectionName { get; set; } = string.Empty;

        public Guid EncoderGuid { get; set; }

        public Guid UsageGuid { get; set; }

        public Guid OriginGuid { get; set; }

        public Guid MediaTypeGuid { get; set; }

        public bool Equals(UniqueSource other)
        {
            return other != null && other.Collection == Collection && other.EncoderGuid == EncoderGuid && other.UsageGuid == UsageGuid
                && other.OriginGuid == OriginGuid && other.MediaTypeGuid == MediaTypeGuid;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UniqueSource);
        }

        public override int GetHashCode()
        {
            return Collection.GetHashCode() ^ EncoderGuid.GetHashCode() ^ UsageGuid.GetHashCode() ^ OriginGuid.GetHashCode() ^ MediaTypeGuid.GetHashCode();
        }
    }
}
