/*
 * Extension methods for reading map-server catalogue responses with Newtonsoft.Json. GetJson turns
 * a url into one that requests JSON, GetFolders and GetServices pull a catalogue's lists, and
 * Type, Name and IsTiledMapServer read single service entries. The JObject and JToken readers
 * return null, empty or false for a null receiver instead of throwing.
 */
using System;
using Lantedor.Mapping.Interface.Layers;
using Newtonsoft.Json.Linq;

namespace Lantedor.Platform.Maps.Helpers
{
    /// <summary>
    /// Provides a series of helpers methods for <see cref="JObject"/>.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Gets the correctly formatted url with the json suffix.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetJson(this string value)
        {
            if (value != null)
            {
                // The suffix is appended as is, so the url is expected to carry no query string of
                // its own; a null url passes through as null.
                value += "?f=json";
            }

            return value;
        }

        /// <summary>
        /// Gets the folders json token.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static JToken GetFolders(this JObject value)
        {
            if (value != null)
            {
                // The raw token is returned, and it is null when the response has no "folders"
                // property, so callers must check it before enumerating.
                return value["folders"];
            }

            return null;
        }

        /// <summary>
        /// Gets the services json token.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static JToken GetServices(this JObject value)
        {
            if (value != null)
            {
                // As with folders, a response without a "services" property yields null.
                return value["services"];
            }

            return null;
        }

        /// <summary>
        /// Gets the type json token.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Type(this JToken value)
        {
            if (value != null)
            {
                // A null token gives string.Empty, but a token without a "type" property gives
                // null, so callers should handle both.
                return (string)value["type"];
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the name json token.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Name(this JToken value)
        {
            if (value != null)
            {
                // Same contract as Type: empty for a null token, null for a missing "name"
                // property.
                return (string)value["name"];
            }
            return string.Empty;
        }

        /// <summary>
        /// Determines if the service is a tiled map server.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsTiledMapServer(this JObject value)
        {
            // Only the presence of the "tileInfo" property is tested, not its contents.
            return value != null && value["tileInfo"] != null;
        }

        /// <summary>
        /// Determines whether this service is of type MapServer.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsMapServer(this string value)
        {
            return value.EqualsIgnoreCase("mapserver");
        }

        /// <summary>
        /// Determines whether this layer has a parent layer.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool HasParent(this IEsriLayer value)
        {
            // Both a null ParentLayerId and the string "-1" count as having no parent.
            return value.ParentLayerId != null && value.ParentLayerId != "-1";
        }
    }
}
