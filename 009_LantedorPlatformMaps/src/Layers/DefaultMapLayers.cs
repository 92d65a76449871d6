/*
 * The layer that map objects go to when their type has no layer of its own, and the layer of the
 * fields of view.
 */
using System;

namespace Lantedor.Platform.Maps.Layers
{
    public static class DefaultMapLayers
    {
        public static readonly Guid DefaultId = new Guid("{C8E5A0D4-6B41-4C55-9C3E-0F6B7E2A9D10}");

        /// <summary>
        /// The layer of the fields of view of the cameras.
        /// </summary>
        public static readonly Guid FovId = new Guid("{4E1F0B7A-93C2-4D6E-8A51-2B7C9D0E3F12}");
    }
}
