// Stand-in for the map engine SDK (not available here): the map servers and maps an ESRI engine is configured with.
using System.Collections.Generic;
using Lantedor.Mapping.Interface;

namespace Lantedor.Mapping
{
    public class EsriConfiguration
    {
        public EsriConfiguration(IList<IMapEngineConfigurer> configurers)
        {
            Configurers = configurers;
        }

        public IList<IMapEngineConfigurer> Configurers { get; }
    }
}
