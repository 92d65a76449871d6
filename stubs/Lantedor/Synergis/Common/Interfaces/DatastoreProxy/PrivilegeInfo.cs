// Stand-in for the directory client's security contract (the framework assembly is not here): what the logged-on
// user's rights say of a privilege: granted, denied, or not said (undefined).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public sealed class PrivilegeInfo
    {
        public PrivilegeInfo(bool isGranted, bool isUndefined)
        {
            IsGranted = isGranted;
            IsUndefined = isUndefined;
        }

        public bool IsGranted { get; }

        public bool IsUndefined { get; }
    }
}
