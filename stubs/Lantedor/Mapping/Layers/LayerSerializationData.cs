// Stand-in for the map engine SDK (not available here): the saved state of a layer of a map: its id and whether it is shown.
using System;

namespace Lantedor.Mapping.Layers
{
    public class LayerSerializationData
    {
        public Guid Id { get; set; }

        public bool IsDisplayed { get; set; }
    }
}
