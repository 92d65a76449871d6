namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// The kinds of custom field criterion.
    /// </summary>
    public enum CriterionType : ushort
    {
        None = 0,
        Range = 1,
        Value = 2
    }
}
