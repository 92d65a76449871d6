// Stand-in for the directory client (the directory server is not rebuilt here): what a server of the directory answers
// about itself. The in-process directory's servers run on this machine: their drives, folders and files are this
// machine's, seen with the rights of the user running the program (a user named for a check is not impersonated).
// A server's mail (SMTP) server is configured when its entity names one (attribute smtpServer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.DirectoryServer
{
    public sealed class ServerInformationServiceTarget
    {
        readonly DirectoryEntity m_server;

        public ServerInformationServiceTarget(DirectoryEntity server)
        {
            m_server = server;
        }

        public Task<bool> IsSmtpServerConfigured()
        {
            return Task.FromResult(!string.IsNullOrWhiteSpace(m_server["smtpServer"]));
        }

        public IAsyncResult BeginGetDrives(AsyncCallback callback, object state)
        {
            return Run(() => DriveInfo.GetDrives().Where(drive => drive.IsReady).Select(drive => new DriveItemInfo { Name = drive.Name, DriveType = drive.DriveType, TotalSize = drive.TotalSize }).ToList(), callback, state);
        }

        public IEnumerable<DriveItemInfo> EndGetDrives(IAsyncResult asyncResult)
        {
            return ((AsyncResult<List<DriveItemInfo>>)asyncResult).EndInvoke();
        }

        public IAsyncResult BeginGetFiles(string path, AsyncCallback callback, object state)
        {
            return Run(() => new DirectoryInfo(path).GetFiles().Select(file => new FileItemInfo { Name = file.Name, FullName = file.FullName, Extension = file.Extension, Length = file.Length, Attributes = file.Attributes }).ToList(), callback, state);
        }

        public IEnumerable<FileItemInfo> EndGetFiles(IAsyncResult asyncResult)
        {
            return ((AsyncResult<List<FileItemInfo>>)asyncResult).EndInvoke();
        }

        public IAsyncResult BeginGetDirectories(string path, AsyncCallback callback, object state)
        {
            return Run(() => new DirectoryInfo(path).GetDirectories().Select(directory => new DirectoryItemInfo { Name = directory.Name, FullName = directory.FullName, Attributes = directory.Attributes }).ToList(), callback, state);
        }

        public IEnumerable<DirectoryItemInfo> EndGetDirectories(IAsyncResult asyncResult)
        {
            return ((AsyncResult<List<DirectoryItemInfo>>)asyncResult).EndInvoke();
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Whether a file can be written in the folder: one is made there and removed.
        /// </summary>
        public bool HasWriteAccessToDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                return false;
            }
            string probe = Path.Combine(path, Path.GetRandomFileName());
            try
            {
                using (File.Create(probe, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public bool DirectoryExistsFromUser(string path, string username, byte[] encryptedPassword)
        {
            return DirectoryExists(path);
        }

        public bool FileExistsFromUser(string path, string username, byte[] encryptedPassword)
        {
            return FileExists(path);
        }

        public bool HasWriteAccessToDirectoryFromUser(string path, string username, byte[] encryptedPassword)
        {
            return HasWriteAccessToDirectory(path);
        }

        public void CreateDirectoryFromUser(string path, string username, byte[] encryptedPassword)
        {
            CreateDirectory(path);
        }

        static IAsyncResult Run<T>(Func<T> work, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<T>(callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    result.Complete(work());
                }
                catch (Exception ex)
                {
                    result.Complete(ex);
                }
            });
            return result;
        }
    }
}
