// Stand-in for the directory client's role group entity (the framework assembly is not here): a group of roles, read as a role whose children are its roles.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBORoleGroup : IBORole
    {
    }
}
