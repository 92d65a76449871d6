/*
 * Tile storage kept in a folder of the local disk: a file key is a path relative to the folder, such as
 * "<map id>/status.xml" or "<map id>/013.png". Writing creates the missing folders and replaces the
 * file. The storage is valid when its folder exists, or can be created, and accepts a new file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace Lantedor.Platform.Maps.Tiles.Storage
{
    public sealed class FolderTilesStorage : ITilesStorage
    {
        private readonly string m_folder;

        public FolderTilesStorage(string folder)
        {
            Guard.ArgumentNotNull(folder, nameof(folder));
            m_folder = folder;
        }

        public void Delete(string fileKey)
        {
            string path = GetFileAccess(fileKey);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public bool Exists(string fileKey)
        {
            return File.Exists(GetFileAccess(fileKey));
        }

        public string GetFileAccess(string fileKey)
        {
            return Path.Combine(m_folder, fileKey);
        }

        public Stream GetStream(string fileKey, FileAccess access)
        {
            string path = GetFileAccess(fileKey);
            if (access == FileAccess.Read)
            {
                return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
            return new FileStream(path, access == FileAccess.Write ? FileMode.Create : FileMode.OpenOrCreate, access, FileShare.None);
        }

        public bool IsValid(out IList<DiagnosticLogItem> errors)
        {
            errors = new List<DiagnosticLogItem>();
            try
            {
                System.IO.Directory.CreateDirectory(m_folder);
                string probe = Path.Combine(m_folder, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllBytes(probe, new byte[0]);
                File.Delete(probe);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is NotSupportedException || ex is ArgumentException)
            {
                errors.Add(new DiagnosticLogItem(m_folder, Result.Failure, ex.Message));
            }
            return errors.Count == 0;
        }

        public void Rename(string fileKey, string name)
        {
            string path = GetFileAccess(fileKey);
            File.Move(path, Path.Combine(Path.GetDirectoryName(path), name));
        }
    }
}
