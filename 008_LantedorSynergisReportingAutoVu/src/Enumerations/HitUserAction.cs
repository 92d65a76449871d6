namespace Lantedor.Synergis.Reporting.AutoVu.Enumerations
{
    /// <summary>
    /// What the patroller did with a hit, as a report filters on it.
    /// </summary>
    public enum HitUserAction
    {
        None,
        Accepted,
        Rejected,
        Enforced,
        NotEnforced
    }
}
