namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The kind of time range of a date time filter.
    /// </summary>
    public enum DateTimeRangeType
    {
        Relative,
        Absolute,
        Disabled,
        All,
        Unlimited
    }
}
