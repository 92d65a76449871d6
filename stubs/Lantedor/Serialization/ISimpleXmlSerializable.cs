// Stand-in for the framework's serialization marker (the framework assembly is not here): a type that XmlSerializer
// writes and reads as it is.
namespace Lantedor.Serialization
{
    public interface ISimpleXmlSerializable
    {
    }
}
