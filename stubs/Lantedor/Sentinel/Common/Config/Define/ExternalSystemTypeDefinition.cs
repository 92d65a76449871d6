// Stand-in for the SDK's type table (the framework assembly is not here): what the client shows of an external system
// (role) type. The string table is not here: each type has its own block of string ids.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.Config.Define
{
    public class ExternalSystemTypeDefinition
    {
        public ExternalSystemTypeDefinition(ExternalSystemType type)
        {
            Type = type;
        }

        public ExternalSystemType Type { get; }

        public int NameResourceID => 200000 + (int)Type * 4;

        /// <summary>
        /// Whether the name is a trademark (read from the trademark table).
        /// </summary>
        public bool TrademarkResource => false;
    }
}
