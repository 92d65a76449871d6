// Stand-in for the workspace service that the host supplies (the host framework is not here): turns dragged contents into
// text and back, for drop targets that read only text.
namespace Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop
{
    public interface ISerializationDragDropService
    {
        string Serialize(object content);

        object Deserialize(string data);
    }
}
