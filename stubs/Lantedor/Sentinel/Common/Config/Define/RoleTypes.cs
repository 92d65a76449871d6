// Stand-in for the framework's role kinds (the framework assembly is not here): the kinds of roles, given as an entity
// sub-type byte in entity queries (the access points of a smart card role).
namespace Lantedor.Sentinel.Common.Config.Define
{
    public enum RoleTypes
    {
        Unknown = 0,
        SmartCardRole = 1
    }
}
