// Stand-in for the SDK's helpers (the framework assembly is not here): the guids of the system's built-in entities are
// the low ones (all bytes zero but the last four).
using System;

namespace Lantedor.Synergis.Common
{
    public static class GuidExtensions
    {
        public static bool IsDefaultSystemGuid(this Guid guid)
        {
            if (guid == Guid.Empty)
            {
                return false;
            }
            byte[] bytes = guid.ToByteArray();
            for (int i = 0; i < 12; i++)
            {
                if (bytes[i] != 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
