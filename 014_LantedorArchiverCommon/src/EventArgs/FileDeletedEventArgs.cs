/*
 * Event data for a deleted file that holds only its path; the path is set once in the constructor
 * and is read-only afterward.
 */
using System;
using JetBrains.Annotations;

// ReSharper disable once CheckNamespace
namespace Lantedor.Archiver.Common.EventArgs
{
    public class FileDeletedEventArgs : System.EventArgs
    {
        #region Constructors

        public FileDeletedEventArgs([NotNull] string filePath)
        {
            Path = filePath;
        }

        #endregion Constructors

        #region Overrides

        public override string ToString()
        {
            // Example: path "x.dat" gives "{ Path='x.dat' }".
            return string.Format("{{ {0}='{1}' }}", "Path", Path);
        }

        #endregion Overrides

        #region Properties

        [NotNull]
        public string Path { get; private set; }

        #endregion Properties
    }
}
