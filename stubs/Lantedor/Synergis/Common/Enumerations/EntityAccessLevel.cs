// Stand-in for the framework's enumeration (the framework assembly is not here): EntityAccessLevel, members as the code names them.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum EntityAccessLevel
    {
        None,
        Add,
        Administer,
        Assign,
        ClickableLinks,
        Configuration,
        Configure,
        Create,
        DownstreamConfiguration,
        Execute,
        IndirectReconfigure,
        Modify,
        ModifyDescription,
        Read,
        Reconfiguration,
        Unassign,
        Update,
        View,
        ViewEntity,
        ViewProperties,
        Viewing
    }
}
