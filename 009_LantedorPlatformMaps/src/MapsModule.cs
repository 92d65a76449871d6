/*
 * The module of the map assembly, which the workspace loads with its other modules. The loaders of the module base
 * hand the assembly's shared components to the workspace's services: the map service, the map object builder
 * service and the provider of the map objects saved on the maps.
 */
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Platform.Maps
{
    /// <summary>
    /// Represents the maps module.
    /// </summary>
    public sealed class MapsModule : ModuleBase
    {
    }
}
