namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// A report result whose images are loaded when its rows are shown.
    /// </summary>
    public interface ILazyImageLoadReportResult
    {
        ILazyImageLoader ImageLoader { get; }
    }
}
