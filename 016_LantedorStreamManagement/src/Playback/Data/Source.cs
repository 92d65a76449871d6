using System;
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// A recorded stream source: the encoder, usage, origin and media type that together tell one
    /// stream of a camera from another. Two sources are equal when these and the source guid are.
    /// </summary>
    [DataContract]
    public class Source : ArchiverPersistenceData<Source>
    {
        [DataMember]
        public Guid EncoderGuid { get; set; }

        [DataMember]
        public Guid UsageGuid { get; set; }

        [DataMember]
        public Guid OriginGuid { get; set; }

        [DataMember]
        public Guid MediaTypeGuid { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as Source;
            return other != null && other.SourceGuid == SourceGuid && other.EncoderGuid == EncoderGuid && other.UsageGuid == UsageGuid
                && other.OriginGuid == OriginGuid && other.MediaTypeGuid == MediaTypeGuid;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = SourceGuid.GetHashCode();
                hashCode = (hashCode * 397) ^ EncoderGuid.GetHashCode();
                hashCode = (hashCode * 397) ^ UsageGuid.GetHashCode();
                hashCode = (hashCode * 397) ^ OriginGuid.GetHashCode();
                return (hashCode * 397) ^ MediaTypeGuid.GetHashCode();
            }
        }

        public override string ToString()
        {
            return string.Format("Source {0} (Encoder={1} Usage={2} Origin={3} MediaType={4})", SourceGuid, EncoderGuid, UsageGuid, OriginGuid, MediaTypeGuid);
        }
    }
}
