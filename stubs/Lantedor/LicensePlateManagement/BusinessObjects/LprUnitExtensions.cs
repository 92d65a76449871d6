// Stand-in for the LPR business objects (not available here): the applications installed on an LPR unit, which the
// in-process directory gives as the unit's child elements <application type="UnitFirmware" version="12.3"/>.
using System;
using System.Linq;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.LicensePlateManagement.BusinessObjects
{
    public static class LprUnitExtensions
    {
        /// <summary>
        /// The application of this type installed on the unit, or null.
        /// </summary>
        public static LprInstalledApplication GetInstalledApplication(this IBOLprUnit unit, LprApplicationType type)
        {
            var target = MemberDispatchProxy.GetTarget(unit) as DirectoryEntityTarget;
            XElement application = target?.Entity.Element.Elements("application")
                .FirstOrDefault(a => string.Equals((string)a.Attribute("type"), type.ToString(), StringComparison.OrdinalIgnoreCase));
            return application == null ? null : new LprInstalledApplication(type, (string)application.Attribute("version"));
        }
    }
}
