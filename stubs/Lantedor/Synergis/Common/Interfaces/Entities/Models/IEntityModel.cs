// Stand-in for the SDK's entity model contract (the framework assembly is not here): the editable state of an entity that a
// configuration page binds to, loaded from the entity and saved back to it.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Entities.Models
{
    public interface IEntityModel
    {
        /// <summary>
        /// The entity edited (Guid.Empty for a new one).
        /// </summary>
        Guid Entity { get; }

        bool IsDirty { get; }

        bool IsValid { get; }

        /// <summary>
        /// Why the model is not valid, or empty.
        /// </summary>
        string ErrorMessage { get; }

        event EventHandler Modified;

        /// <summary>
        /// Loads the entity into the model.
        /// </summary>
        void Initialize(Guid entity);
    }
}
