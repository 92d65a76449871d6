// Stand-in for the client's drag data (the framework assembly is not here): a file dragged from the Windows shell.
namespace Lantedor.Sentinel.Communications.Data
{
    public class ShellDraggedFile
    {
        public ShellDraggedFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
