// Stand-in for the framework (the framework assembly is not here): the custom icons (file cache entries) offered for one entity type, as XML.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
namespace Lantedor.Synergis.Common.XmlBusinessObjects.CustomIcons
{
    [Serializable]
    public class CustomIconConfiguration
    {
        public EntityType EntityType { get; set; }

        public List<Guid> FileCacheGuids { get; set; } = new List<Guid>();
    }
}
