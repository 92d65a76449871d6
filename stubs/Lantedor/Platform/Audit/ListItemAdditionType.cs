// Stand-in for the audit trail framework (not available here): what happened to the items named in a list record.
namespace Lantedor.Platform.Audit
{
    public enum ListItemAdditionType
    {
        List,
        Removing,
        Modifying,
        Added,
        Removed,
        Edited
    }
}
