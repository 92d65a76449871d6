// Stand-in for the map engine SDK (not available here): a layer of an ESRI map configuration as the site stores it.
namespace Lantedor.Mapping.Interface.Layers
{
    public class EsriLayer : IEsriLayer
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public bool IsDisplayed { get; set; }

        public double Opacity { get; set; } = 1;

        public string ParentLayerId { get; set; }

        public string Url { get; set; }

        public System.TimeSpan RefreshRateTs { get; set; }

        public bool IsRefreshingLayer { get; set; }

        public int ZIndex { get; set; }

        public System.Collections.Generic.List<VisibleLayer> SubLayers { get; set; }
    }
}
