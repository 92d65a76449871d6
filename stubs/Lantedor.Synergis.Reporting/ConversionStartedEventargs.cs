// Stand-in for the reporting framework (the framework assembly is not here): a report result starts converting its rows
// for printing or export.
using System;

namespace Lantedor.Synergis.Reporting
{
    public class ConversionStartedEventargs : EventArgs
    {
    }
}
