// Stand-in for the directory client's custom field holder (the framework assembly is not here): an entity that has custom
// field values.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface ICustomFieldEntity
    {
        /// <summary>
        /// The guid under which the entity's custom field values and pictures are stored.
        /// </summary>
        Guid CustomFieldProviderGuid { get; }

        object GetCustomFieldValue(Guid customFieldGuid);

        void SetCustomFieldValue(Guid customFieldGuid, object value);

        void SetCustomFieldImageValue(Guid customFieldGuid, Guid imageGuid);
    }
}
