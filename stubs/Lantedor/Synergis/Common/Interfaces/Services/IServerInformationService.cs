// Stand-in for the directory server's client API (not available here): the file system and mail settings of a server,
// as the server answers about them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IServerInformationService
    {
        /// <summary>
        /// Asks the server for its drives; <see cref="EndGetDrives"/> gives them.
        /// </summary>
        IAsyncResult BeginGetDrives(AsyncCallback callback, object state);

        IEnumerable<DriveItemInfo> EndGetDrives(IAsyncResult asyncResult);

        /// <summary>
        /// Asks the server for the files of a folder; <see cref="EndGetFiles"/> gives them.
        /// </summary>
        IAsyncResult BeginGetFiles(string path, AsyncCallback callback, object state);

        IEnumerable<FileItemInfo> EndGetFiles(IAsyncResult asyncResult);

        /// <summary>
        /// Asks the server for the sub-folders of a folder; <see cref="EndGetDirectories"/> gives them.
        /// </summary>
        IAsyncResult BeginGetDirectories(string path, AsyncCallback callback, object state);

        IEnumerable<DirectoryItemInfo> EndGetDirectories(IAsyncResult asyncResult);

        bool DirectoryExists(string path);

        bool FileExists(string path);

        bool HasWriteAccessToDirectory(string path);

        void CreateDirectory(string path);

        /// <summary>
        /// The same checks as the server's own, made as the given user (a network share's account).
        /// </summary>
        bool DirectoryExistsFromUser(string path, string username, byte[] encryptedPassword);

        bool FileExistsFromUser(string path, string username, byte[] encryptedPassword);

        bool HasWriteAccessToDirectoryFromUser(string path, string username, byte[] encryptedPassword);

        void CreateDirectoryFromUser(string path, string username, byte[] encryptedPassword);

        /// <summary>
        /// Whether the server has an SMTP server to send mail through.
        /// </summary>
        Task<bool> IsSmtpServerConfigured();
    }
}
