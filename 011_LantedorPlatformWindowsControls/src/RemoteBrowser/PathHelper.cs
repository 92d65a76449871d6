namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public static class PathHelper
    {
        public static string GetPath(string path)
        {
            string path2 = null;
            if (!string.IsNullOrEmpty(path))
            {
                path2 = (path[path.Length - 1] != Path.DirectorySeparatorChar) ? (path + Path.DirectorySeparatorChar) : path;
            }
            return path2;
        }

        public static string GetDriveName(string path)
        {
            string str = null;
            if (!string.IsNullOrEmpty(path))
            {
                str = path.Replace(Path.DirectorySeparatorChar.ToString(), string.Empty);
            }
            return str;
        }

        public static List<string> GetPathAsList(string path)
        {
            List<string> list = null;
            if (!string.IsNullOrEmpty(path))
            {
                list = new List<string>(path.Split(new char[] { Path.DirectorySeparatorChar }));
                list.RemoveAll(s => s == string.Empty);
            }
            return list;
        }

        public static string GetRelativePath(string path, string relativeTo)
        {
            string str = null;
            if (!string.IsNullOrEmpty(path))
            {
                str = path.Replace(relativeTo, string.Empty);
            }
            return str;
        }
    }
}
