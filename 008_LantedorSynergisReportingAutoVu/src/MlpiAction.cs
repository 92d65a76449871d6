namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// What became of a vehicle between two inventories of a parking facility; the values index the footer counts.
    /// </summary>
    public enum MlpiAction
    {
        NoAction,
        Added,
        Removed,
        Moved
    }
}
