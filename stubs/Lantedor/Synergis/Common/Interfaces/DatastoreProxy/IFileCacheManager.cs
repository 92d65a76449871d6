// Stand-in for the directory client's file cache (the framework assembly is not here): the files that entities keep on
// the server, among them the pictures of custom fields.
using System;
using System.Drawing;
using Lantedor.Sentinel.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface IFileCacheManager
    {
        /// <summary>
        /// Returns the picture <paramref name="imageGuid"/> of the custom field of an entity, or null.
        /// </summary>
        Image GetCustomFieldPicture(Guid entityGuid, Guid imageGuid, Guid customFieldGuid);

        /// <summary>
        /// Stores the picture of the custom field of an entity and returns its guid; a null picture clears it (empty guid).
        /// </summary>
        Guid SetCustomFieldPicture(Guid entityGuid, Guid customFieldGuid, Image image);

        /// <summary>
        /// Returns the content of the file <paramref name="fileGuid"/> that an entity owns, or null.
        /// </summary>
        byte[] GetFile(Guid ownerGuid, Guid fileGuid);

        /// <summary>
        /// Stores an image as the custom icon <paramref name="iconGuid"/> of an entity; true when it is stored.
        /// </summary>
        bool SetCustomIcon(Guid ownerGuid, Image image, Guid iconGuid, bool overwrite);

        void RemoveFile(Guid ownerGuid, Guid fileGuid, FileCacheCategories category);

        /// <summary>
        /// Asks the callback before a tile plug-in is downloaded (it may cancel).
        /// </summary>
        void SetTilePluginDownloadCallback(EventHandler<EventArgs.TilePluginDownloadEventArgs> callback);
    }
}
