// Stand-in for the SDK's entity queries (the framework assembly is not here): the access control units, of an extension type
// when one is given, found and paged like an EntityPageQuery. The in-process directory reads a unit's extension type from
// its attribute "extensionType".
using System.Globalization;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class AccessControlUnitPageQuery : EntityPageQuery
    {
        public AccessControlUnitPageQuery()
        {
            EntityTypes.Add(EntityType.AccessControlUnit);
        }

        /// <summary>
        /// The extension type (the kind of controller) the units found have; null for any.
        /// </summary>
        public int? ExtensionType { get; set; }

        protected override bool IsInScope(InProcessDirectory directory, DirectoryEntity entity)
        {
            if (ExtensionType.HasValue
                && !(int.TryParse(entity["extensionType"], NumberStyles.Integer, CultureInfo.InvariantCulture, out int extensionType) && extensionType == ExtensionType.Value))
            {
                return false;
            }
            return base.IsInScope(directory, entity);
        }
    }
}
