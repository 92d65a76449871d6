/*
 * Contract for managing map layer choices: initialize, save, optionally with custom configurations
 * (null by default), and restore layers, and get or set whether empty layers are hidden.
 */
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using System.Collections.Generic;

namespace Lantedor.Platform.Maps.Interfaces
{
    public interface ILayerSelection
    {
        IDatastoreProxy Proxy { get; }

        void InitializeLayers();

        void SaveLayers(List<ISpecificMapConfiguration> customLayers = null);

        void RestoreLayers();

        void SetHideEmptyLayers(bool value);

        bool GetHideEmptyLayers();
    }
}
