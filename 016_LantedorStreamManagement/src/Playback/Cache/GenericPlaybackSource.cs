/*
 * Identifies a playback source by its Guid, so equality and hashing compare only Id, while sharing
 * a server requires the very same instance.
 */
using System;

namespace Lantedor.StreamManagement.Playback.Cache
{
    public class GenericPlaybackSource : IPlaybackSource, IEquatable<IPlaybackSource>
    {
        public Guid Id
        {
            get;
        }
        
        public bool IsPreferredSource { get; set; }

        internal GenericPlaybackSource(Guid id)
        {
            Id = id;
        }

        public bool OnSameServer(IPlaybackSource other)
        {
            // Reference comparison, so two sources with the same Id still count as being on
            // different servers unless they are one object.
            return other == this;
        }

        public override string ToString()
        {
            return $"GenericPlaybackSource: {Id}";
        }

        public bool Equals(IPlaybackSource other)
        {
            // Null or any other IPlaybackSource type yields false, even when its Id matches.
            var o = other as GenericPlaybackSource;
            if (o == null)
                return false;

            return o.Id == Id;
        }

        public override bool Equals(object other)
        {
            return Equals(other as IPlaybackSource);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
