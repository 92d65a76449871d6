// Stand-in for the map platform's contract (not available here): the ids of the entities selected on a map.
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.Maps
{
    public class GuidsEventArgs : EventArgs
    {
        public List<Guid> SelectedGuids { get; set; }
    }
}
