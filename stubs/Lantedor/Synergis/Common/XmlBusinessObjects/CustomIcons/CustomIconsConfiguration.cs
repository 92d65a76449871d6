// Stand-in for the framework (the framework assembly is not here): the custom icons of the system, by entity type, as the XML kept in the system configuration.
using System;
using System.Collections.Generic;
namespace Lantedor.Synergis.Common.XmlBusinessObjects.CustomIcons
{
    [Serializable]
    public class CustomIconsConfiguration
    {
        public List<CustomIconConfiguration> Configurations { get; set; } = new List<CustomIconConfiguration>();
    }
}
