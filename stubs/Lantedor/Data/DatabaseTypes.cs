// Stand-in for the framework's database layer (the framework assembly is not here): the kinds of database a role keeps.
namespace Lantedor.Data
{
    public enum DatabaseTypes
    {
        SqlServer
    }
}
