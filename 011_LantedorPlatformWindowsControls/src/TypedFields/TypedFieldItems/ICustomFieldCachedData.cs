using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    /// <summary>
    /// Interface defining the contract for basic actions to perform to CustomField that stores typed data locally since they can't all be bound to the Cardholder Datastore entity
    /// </summary>
    public interface ICustomFieldCachedData
    {
        /// <summary>
        /// Initialize the extra data fields from our entity provider
        /// </summary>
        /// <param name="entityProvider">entity provider</param>
        void InitializeExtraData(ICustomFieldEntity entityProvider);

        /// <summary>
        /// Update the extra data field with our entity provider
        /// </summary>
        /// <param name="entityProvider">entity provider</param>
        void UpdateExtraData(ICustomFieldEntity entityProvider);

        /// <summary>
        /// Save the extra data field back to the database,
        /// </summary>
        void SaveExtraData();
    }
}
