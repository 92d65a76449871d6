// Stand-in for the directory client's entity contract (the framework assembly is not here): a cardholder.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOCardholder : IBOEntity
    {

        string FirstName { get; }

        string LastName { get; }

        List<Guid> Credentials { get; }

        bool AddCredential(Guid credential);

        bool RemoveCredential(Guid credential);

        /// <summary>
        /// The email address of the recipient (empty when it has none).
        /// </summary>
        string EmailAddress { get; }

        Lantedor.Synergis.Common.Enumerations.AccessStatus AccessStatus { get; }
    }
}
