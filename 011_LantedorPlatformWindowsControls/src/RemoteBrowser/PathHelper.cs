/*
 * Provides string helpers for paths built with the platform directory separator. Each helper
 * returns null for null or empty input instead of throwing.
 */
namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public static class PathHelper
    {
        public static string GetPath(string path)
        {
            string folderPath = null;
            if (!string.IsNullOrEmpty(path))
            {
                // Adds a trailing separator only when one is missing, so "C:" becomes "C:\" and
                // "C:\" stays the same.
                folderPath = (path[path.Length - 1] != Path.DirectorySeparatorChar) ? (path + Path.DirectorySeparatorChar) : path;
            }
            return folderPath;
        }

        public static string GetDriveName(string path)
        {
            string driveName = null;
            if (!string.IsNullOrEmpty(path))
            {
                // Removes every separator, not only a trailing one, so "C:\" gives "C:".
                driveName = path.Replace(Path.DirectorySeparatorChar.ToString(), string.Empty);
            }
            return driveName;
        }

        public static List<string> GetPathAsList(string path)
        {
            List<string> list = null;
            if (!string.IsNullOrEmpty(path))
            {
                list = new List<string>(path.Split(new char[] { Path.DirectorySeparatorChar }));
                // Drops the empty pieces left by doubled or trailing separators, so "C:\a\\b\"
                // gives "C:", "a" and "b".
                list.RemoveAll(s => s == string.Empty);
            }
            return list;
        }

        public static string GetRelativePath(string path, string relativeTo)
        {
            string relativePath = null;
            if (!string.IsNullOrEmpty(path))
            {
                // Removes every occurrence of relativeTo, wherever it appears, and not only a
                // leading prefix.
                relativePath = path.Replace(relativeTo, string.Empty);
            }
            return relativePath;
        }
    }
}
