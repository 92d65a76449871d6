// Stand-in for the platform's plug-in contract (the framework assembly is not here): a plug-in that a control that edits the condition that triggers an event-to-action; modules
// hold such plug-ins and their loader adds them to the workspace's services.
namespace Lantedor.Synergis.Common.Interfaces.Actions
{
    public interface IConditionalTriggerCtl
    {
    }
}
