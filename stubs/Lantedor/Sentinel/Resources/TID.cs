// Stand-in for the framework's localized string ids (not available here): the named text ids the code looks up with
// TLanguage.GetString.
namespace Lantedor.Sentinel.Resources
{
    public enum TID
    {
        ChangeProperty,
        ChangeToken,
        PluginUiControlText_Add,
        PluginUiControlText_Remove,
        X,
        StartMetadata,
        StartMetadataVideo,
        StartRecording,
        StartVideo,
        SetupVideoMetadata,
        SetupMetadataVideo,
        SetupVideo,
        NotAvailable
    }
}
