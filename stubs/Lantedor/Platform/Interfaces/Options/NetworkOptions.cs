// Stand-in for the platform's option helpers (the framework assembly is not here): the network options of a workspace: the network the client is on.
using System;

namespace Lantedor.Platform.Interfaces.Options
{
    public class NetworkOptions
    {
        public Guid ClientNetwork { get; set; }
    }
}
