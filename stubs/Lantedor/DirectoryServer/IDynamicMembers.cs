// Stand-in for the directory server's client objects (the directory server is not rebuilt here): an object that
// answers, by name, the members of an interface it does not declare (see MemberDispatchProxy).
using System.Reflection;

namespace Lantedor.DirectoryServer
{
    public interface IDynamicMembers
    {
        /// <summary>
        /// Runs a member of the interface; false when the object does not answer it.
        /// </summary>
        bool TryInvoke(MethodInfo method, object[] args, out object result);
    }
}
