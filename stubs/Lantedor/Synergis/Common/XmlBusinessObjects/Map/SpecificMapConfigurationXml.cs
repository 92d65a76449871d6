// Stand-in for the directory's map records (the framework assembly is not here): a map configuration of a site and
// its layers.
using System;
using System.Collections.Generic;
using Lantedor.Mapping.Interface.Layers;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.Map
{
    public class SpecificMapConfigurationXml : Lantedor.Platform.Interfaces.Maps.ISpecificMapConfiguration
    {
        public Guid Id { get; set; }

        public List<EsriLayer> Layers { get; set; } = new List<EsriLayer>();
    }
}
