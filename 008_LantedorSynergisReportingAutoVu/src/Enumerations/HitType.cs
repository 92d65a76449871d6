namespace Lantedor.Synergis.Reporting.AutoVu.Enumerations
{
    /// <summary>
    /// The kinds of hit a report filters on; the values are those of the hits the queries answer.
    /// </summary>
    public enum HitType
    {
        Hotlist = 0,
        Overtime = 1,
        Permit = 2,
        SharedPermit = 3
    }
}
