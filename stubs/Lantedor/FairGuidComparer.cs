// Stand-in for the framework's Guid comparer (the framework assembly is not here): equality of Guids with a hash
// taken from all sixteen bytes, so Guids that differ only in a few bytes (as derived ids do) still spread.
using System;
using System.Collections.Generic;

namespace Lantedor
{
    public sealed class FairGuidComparer : IEqualityComparer<Guid>
    {
        public static FairGuidComparer Default { get; } = new FairGuidComparer();

        public bool Equals(Guid x, Guid y)
        {
            return x == y;
        }

        public int GetHashCode(Guid guid)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (byte b in guid.ToByteArray())
                {
                    hash = (hash ^ b) * 16777619;
                }
                return hash;
            }
        }
    }
}
