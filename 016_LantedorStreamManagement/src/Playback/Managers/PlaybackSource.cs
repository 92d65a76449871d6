/*
 * Pairs a playback location with a version and gives both value equality and a hash, so a source
 * can key a dictionary and be matched against others when sequences are merged or archiver
 * switches are found.
 */
using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Playback.Managers
{
     
    /// <summary>
    /// Represents a <see cref="PlaybackDataEndPoint"/> with a <see cref="Version"/> for sorting when comparing to other results sets.
    /// </summary>
    public class PlaybackSource<T> 
    {
        protected bool Equals(PlaybackSource<T> other)
        {
            return object.Equals(SourceVersion, other.SourceVersion) && EqualityComparer<T>.Default.Equals(Location, other.Location);
        }

        public T Location { get; set; }

        public Version SourceVersion { get; set; }

        public PlaybackSource(PlaybackSource<T> copy)
        {
            Location = copy.Location;
            // Rebuilds the version from its string so the copy shares no Version object with the
            // original; a null version stays null.
            SourceVersion = copy.SourceVersion == null ? null : new Version(copy.SourceVersion.ToString());
        }

        public PlaybackSource(T location)
        {
            Location = location;
            // With no version given, the source is set to 5.0.
            SourceVersion = new Version(5, 0);
        }

        public PlaybackSource(T location, Version version)
        {
            Location = location;
            SourceVersion = version;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Needs an exact type match, so an instance of a derived type never equals a base
            // instance.
            if (obj.GetType() != typeof (PlaybackSource<T>)) return false;
            return Equals((PlaybackSource<T>) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null version hashes as 0, in line with Equals treating two null versions as
                // equal.
                return ((SourceVersion != null ? SourceVersion.GetHashCode() : 0)*397) ^ EqualityComparer<T>.Default.GetHashCode(Location);
            }
        }

        public override string ToString()
        {
            return Location + " Version:" + SourceVersion;
        }
    }
}
