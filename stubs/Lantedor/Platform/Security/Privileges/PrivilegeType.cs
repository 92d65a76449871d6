// Stand-in for the platform's privilege definitions (the framework assembly is not here): what a privilege allows.
namespace Lantedor.Platform.Security.Privileges
{
    public enum PrivilegeType
    {
        Group,
        Administrative,
        Task,
        Action
    }
}
