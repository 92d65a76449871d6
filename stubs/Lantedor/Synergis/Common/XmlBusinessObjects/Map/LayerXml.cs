// Stand-in for the directory's map records (the framework assembly is not here): a map layer as a site shows it.
using System;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.Map
{
    public class LayerXml
    {
        public Guid Id { get; set; }

        public bool IsDisplayed { get; set; }

        public double Opacity { get; set; } = 1;
    }
}
