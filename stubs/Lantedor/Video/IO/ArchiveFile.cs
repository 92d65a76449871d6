// Stand-in for the media archive reader (the framework's file format library is not here): opens archive (.g64) and
// container (.g64x) files (see G64Header and G64xArchive for their layout).
using System.IO;

namespace Lantedor.Video.IO
{
    public static class ArchiveFile
    {
        public static G64Archive OpenG64Archive(string path)
        {
            FileStream stream = File.OpenRead(path);
            try
            {
                return new G64Archive(stream);
            }
            catch
            {
                stream.Dispose();
                throw;
            }
        }

        public static G64xArchiveFile OpenG64xArchive(string path)
        {
            FileStream stream = File.OpenRead(path);
            try
            {
                return new G64xArchiveFile(stream);
            }
            catch
            {
                stream.Dispose();
                throw;
            }
        }
    }
}
