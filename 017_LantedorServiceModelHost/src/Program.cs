/*
 * Main hands the command-line arguments to ServiceDomainRunner.Run and returns its result as the
 * process exit code.
 */
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.Core;
using Lantedor.Diagnostics.Performance;

namespace Lantedor.ServiceModel.Host
{
    class Program
    {
        static int Main(string[] args)
        {
            return ServiceDomainRunner.Run(args);
        }
    }
}
