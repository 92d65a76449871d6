// Stand-in for the reporting framework (the framework assembly is not here): how a report's rows are converted for
// printing or export.
namespace Lantedor.Synergis.Reporting
{
    public class ReportPrintSettings
    {
        /// <summary>
        /// How many rows are converted at a time.
        /// </summary>
        public int ConversionBuffer { get; set; } = 100;

        /// <summary>
        /// Whether the images are printed in full resolution (else as shown).
        /// </summary>
        public bool PrintFullImages { get; set; }
    }
}
