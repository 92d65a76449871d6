// Stand-in for the framework (the framework assembly is not here): the kinds of errors the directory reports, members as the code names them.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ErrorType
    {
        None,
        BusinessObjectUnknown,
        BusinessObjectVendor,
        InvalidUserName,
        InvalidUserNameCharacters,
        PartitionIntegrity,
        SEE_LIST_OF_DELETED_DEPENDENCIES,
        SecurityChecks
    }
}
