// Stand-in for the directory client's credential entity (the framework assembly is not here).
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOCredential : IBOEntity
    {
        /// <summary>
        /// The cardholder the credential is assigned to, or Guid.Empty when it is unassigned.
        /// </summary>
        Guid Cardholder { get; }

        Lantedor.Synergis.Common.Enumerations.AccessStatus AccessStatus { get; }
    }
}
