using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    /// <summary>
    /// The service of the workspace that knows the extensions available for units.
    /// </summary>
    public interface IUnitExtensionService
    {
        IEnumerable<IUnitExtension> Extensions { get; }
    }
}
