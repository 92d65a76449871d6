// Stand-in for the directory client (the framework assembly is not here): an entity to load, with the parts of it
// to load; two requests for the same entity and parts are equal.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public sealed class PrefetchQueryData : IEquatable<PrefetchQueryData>
    {
        public PrefetchQueryData(Guid guid, ValidFlags flags)
        {
            Guid = guid;
            Flags = flags;
        }

        public Guid Guid { get; }

        public ValidFlags Flags { get; }

        public bool Equals(PrefetchQueryData other)
        {
            return other != null && Guid == other.Guid && Flags == other.Flags;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PrefetchQueryData);
        }

        public override int GetHashCode()
        {
            return Guid.GetHashCode() ^ Flags.GetHashCode();
        }
    }
}
