namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// The names of the columns that the inventory report adds to its reads.
    /// </summary>
    public interface IColumnIdentifiers
    {
        MlpiAction Action { get; }

        System.DateTime Arrival { get; }

        string MlpiZoneName { get; }

        string MlpiRowName { get; }

        bool IsEdited { get; }

        bool IsManuallyRemoved { get; }
    }
}
