// Stand-in for the platform's plug-in contract (the framework assembly is not here): a plug-in that adds widgets to the area view; modules
// hold such plug-ins and their loader adds them to the workspace's services.
namespace Lantedor.Platform.Interfaces.Areas
{
    public interface IAreaWidgetExtension
    {
    }
}
