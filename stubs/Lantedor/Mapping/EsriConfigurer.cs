// Stand-in for the map engine SDK (not available here): the base of the ESRI server, portal, XML file and map configurers: the id of the stored
// server entry, its name, and the address and credentials it is initialized with.
using System;
using Lantedor.Mapping.Interface;

namespace Lantedor.Mapping
{
    public abstract class EsriConfigurer : IMapEngineConfigurer
    {
        protected EsriConfigurer(Guid uniqueId)
        {
            UniqueId = uniqueId;
        }

        public Guid UniqueId { get; }

        public string Name { get; set; }

        public bool IsInDesignMode { get; set; }

        public string Url { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public void Initialize(string url, string userName, string password)
        {
            Url = url;
            UserName = userName;
            Password = password;
        }
    }
}
