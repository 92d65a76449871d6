namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// Which reads of a parking facility an inventory report shows: its latest inventory, a given one, or the reads of
    /// no inventory.
    /// </summary>
    public enum InventorySourceType
    {
        Latest,
        Specific,
        UntaggedReads
    }
}
