// Stand-in for the directory client's entity contract (the framework assembly is not here): a group of cardholders, its
// children.
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOCardholderGroup : IBOEntity
    {

        bool AddChild(Guid child);

        bool RemoveChild(Guid child);

        /// <summary>
        /// The email address of the recipient (empty when it has none).
        /// </summary>
        string EmailAddress { get; }
    }
}
