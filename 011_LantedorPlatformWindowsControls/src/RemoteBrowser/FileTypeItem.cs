/*
 * Holds a name and a value, both set once by the constructor and read-only outside the class.
 */
namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    public class FileTypeItem
    {
        public FileTypeItem(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
