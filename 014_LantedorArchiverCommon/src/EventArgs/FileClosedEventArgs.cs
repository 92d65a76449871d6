/*
 * Event data for a closed file, holding its file number, source number and path, with a ToString
 * made for logs.
 */
using System;
using JetBrains.Annotations;

// ReSharper disable once CheckNamespace
namespace Lantedor.Archiver.Common.EventArgs
{
    public class FileClosedEventArgs : System.EventArgs
    {
        #region Constructors

        public FileClosedEventArgs(int fileNo, int sourceNo, [NotNull] string path)
        {
            FileNo = fileNo;
            SourceNo = sourceNo;
            Path = path;
        }

        #endregion Constructors

        #region Overrides

        public override string ToString()
        {
            // Doubled braces print literal braces; FileNo 7, Path "x.dat", SourceNo 2 give "{
            // FileNo='7'; Path='x.dat'; SourceNo='2' }".
            return string.Format("{{ {0}='{1}'; {2}='{3}'; {4}='{5}' }}", "FileNo", FileNo, "Path", Path, "SourceNo", SourceNo);
        }

        #endregion Overrides

        #region Properties

        public int FileNo { get; set; }

        [NotNull]
        public string Path { get; set; }

        public int SourceNo { get; set; }

        #endregion Properties
    }
}
