// Stand-in for the WPF toolkit's surface editor (not available here): a tool of an editing surface (the surface and
// its tools are not here; the map module only extends the contract).
namespace Lantedor.Windows.Controls.Editor.Tools
{
    public interface IEditorTool
    {
    }
}
