// Stand-in for the framework's localized string ids (not available here): the named ids the code looks up with
// TLanguage.GetString.
namespace Lantedor.Sentinel.Resources
{
    public enum ResId
    {
        ErrorCaption,
        InvalidFileFormat,
        InvalidKmlFile,
        InvalidOrCorruptedFile
    }
}
