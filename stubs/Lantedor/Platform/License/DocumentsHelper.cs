// Stand-in for the platform's product documents (the framework assembly is not here): the documents that come with
// the product (licence terms, third-party notices), read from the Documents folder beside the program. The maker's
// documents are not here; a missing one fails with FileNotFoundException.
using System;
using System.IO;

namespace Lantedor.Platform.License
{
    public static class DocumentsHelper
    {
        public const string DocumentsFolder = "Documents";

        public static Stream RetrieveDocument(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DocumentsFolder, name);
            return File.OpenRead(path);
        }
    }
}
