// Stand-in for the platform's licence-plate contract (the framework assembly is not here): a metadata entry of a plate read.
namespace Lantedor.Platform.Interfaces.LicensePlateManagement
{
    public interface IMetadata
    {
        string FieldName { get; }
    }
}
