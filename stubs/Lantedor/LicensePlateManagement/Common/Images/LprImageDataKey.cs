// Stand-in for the LPR image service's contracts (not available here): what identifies the images of a read: the read
// (or hit) id and its time.
using System;

namespace Lantedor.LicensePlateManagement.Common.Images
{
    public sealed class LprImageDataKey : IEquatable<LprImageDataKey>
    {
        public LprImageDataKey(Guid id, DateTime timestamp)
        {
            Id = id;
            Timestamp = timestamp;
        }

        public Guid Id { get; }

        public DateTime Timestamp { get; }

        public bool Equals(LprImageDataKey other)
        {
            return other != null && other.Id == Id && other.Timestamp == Timestamp;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as LprImageDataKey);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode() ^ Timestamp.GetHashCode();
        }
    }
}
